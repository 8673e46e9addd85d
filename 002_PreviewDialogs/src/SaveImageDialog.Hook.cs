using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace PreviewDialogs
{
	public partial class SaveImageDialog
	{
		//Window messages and common dialog notifications
		private const int MAX_PATH = 260;
		private const ushort WM_NOTIFY = 0x004E;
		private const int CDN_FIRST = -601;
		private const int CDN_FOLDERCHANGE = CDN_FIRST - 2;
		private const int CDN_HELP = CDN_FIRST - 4;
		private const int CDN_FILEOK = CDN_FIRST - 5;
		private const int CDN_TYPECHANGE = CDN_FIRST - 6;
		private const uint CDM_GETFILEPATH = 0x0465;
		private const uint CDM_GETFOLDERPATH = 0x0466;
		private const int DWL_MSGRESULT = 0;

		//Hook procedure of the dialog, held while the dialog runs
		private OFNHookProcDelegate m_hookProc;

		//Fills OPENFILENAME structure with dialog's settings
		private unsafe void InitializeOFN()
		{
			m_hInstance = Marshal.GetHINSTANCE(typeof(SaveImageDialog).Module);
			m_hookProc = new OFNHookProcDelegate(HookProc);
			m_ofn = new OpenFileName();
			m_ofn.lStructSize = Marshal.SizeOf(m_ofn);
			m_ofn.hInstance = m_hInstance;
			m_ofn.lpstrFilter = AllocAnsi((m_strFilter + "\0\0").Replace('|', '\0'), 0);
			m_ofn.nFilterIndex = m_nFilterIndex;
			m_ofn.lpstrFile = AllocAnsi(m_strFileName, MAX_PATH);
			m_ofn.nMaxFile = MAX_PATH;
			m_ofn.lpstrInitialDir = m_strInitialDir;
			m_ofn.lpstrTitle = m_strTitle;
			m_ofn.lpstrDefExt = m_strDefExt;
			m_ofn.lpfnHook = m_hookProc;
		}

		//Copies a string with its '\0's into a new ANSI buffer of at least size bytes
		private static IntPtr AllocAnsi(string text, int size)
		{
			byte[] bytes = Encoding.Default.GetBytes(text + "\0");
			IntPtr buffer = Marshal.AllocHGlobal(Math.Max(size, bytes.Length));
			Marshal.Copy(bytes, 0, buffer, bytes.Length);
			return buffer;
		}

		//Shows Win32 save file dialog
		internal virtual bool GetFileName(OpenFileName ofn)
		{
			return Module1.GetSaveFileNameA(ofn);
		}

		//Gets the selected file or the open folder of the dialog
		private unsafe string GetDialogPath(HWND__* hdlg, uint message)
		{
			sbyte* buffer = stackalloc sbyte[MAX_PATH];
			Module1.SendMessageA(Module1.GetParent(hdlg), message, MAX_PATH, new IntPtr(buffer));
			return Marshal.PtrToStringAnsi(new IntPtr(buffer));
		}

		//Handles the messages of the dialog
		private unsafe int HookProc(HWND__* hdlg, ushort uiMsg, uint wParam, IntPtr lParam)
		{
			if (uiMsg != WM_NOTIFY)
				return 0;

			_OFNOTIFYA* notify = (_OFNOTIFYA*)lParam;
			switch (notify->hdr.code)
			{
				case CDN_FILEOK:
					FileName = GetDialogPath(hdlg, CDM_GETFILEPATH);
					CancelEventArgs e = new CancelEventArgs();
					OnFileOk(e);
					if (e.Cancel)
					{
						//Keeps the dialog open
						Module1.SetWindowLongA(hdlg, DWL_MSGRESULT, 1);
						return 1;
					}
					break;
				case CDN_FOLDERCHANGE:
					m_curFolder = GetDialogPath(hdlg, CDM_GETFOLDERPATH);
					OnFolderChanged(EventArgs.Empty);
					break;
				case CDN_TYPECHANGE:
					FilterIndex = Marshal.ReadInt32(notify->lpOFN, (int)Marshal.OffsetOf(typeof(OpenFileName), "nFilterIndex"));
					break;
				case CDN_HELP:
					OnHelpRequest(EventArgs.Empty);
					break;
			}
			return 0;
		}
	}
}
