/*
 * Runs the Win32 open or save dialog with a custom preview panel: InitializeOFN builds the
 * OPENFILENAME, and its hook procedure HookProc receives the dialog's messages. HookProc can hide
 * the preview button, hands owner-drawn controls to DrawItem, calls ShowPreview on a button click
 * and passes notifications to OnNotify. On each selection change OnNotify stores the result of
 * GetPreview in m_previewImage, which DrawItem and ShowPreview read later. OnNotify also copies
 * the file, folder and filter index back into the component's properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace PreviewDialogs
{
	public partial class SaveImageDialog
	{
		//Window messages and common dialog notifications
		private const int MAX_PATH = 260;
		private const ushort WM_DRAWITEM = 0x002B;
		private const ushort WM_NOTIFY = 0x004E;
		private const ushort WM_INITDIALOG = 0x0110;
		private const ushort WM_COMMAND = 0x0111;
		private const int CDN_FIRST = -601;
		/// <summary>
		/// CDN codes count down from CDN_FIRST, so CDN_SELCHANGE is -602 and CDN_FILEOK is -606.
		/// </summary>
		private const int CDN_SELCHANGE = CDN_FIRST - 1;
		private const int CDN_FOLDERCHANGE = CDN_FIRST - 2;
		private const int CDN_HELP = CDN_FIRST - 4;
		private const int CDN_FILEOK = CDN_FIRST - 5;
		private const int CDN_TYPECHANGE = CDN_FIRST - 6;
		private const uint CDM_GETFILEPATH = 0x0465;
		private const uint CDM_GETFOLDERPATH = 0x0466;
		private const int DWL_MSGRESULT = 0;
		private const uint BN_CLICKED = 0;
		private const uint SWP_HIDEWINDOW = 0x0080;
		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOMOVE = 0x0002;
		private const uint SWP_NOZORDER = 0x0004;
		private const uint SRCCOPY = 0x00CC0020;
		private const uint DFC_BUTTON = 4;
		private const uint DFCS_BUTTONPUSH = 0x0010;
		private const uint DFCS_INACTIVE = 0x0100;
		private const int IDI_APPLICATION = 32512;
		//The preview's dialog template in PreviewDialogs.rc
		private const int IDD_PREVIEW = 100;

		//Hook procedure of the dialog, held while the dialog runs
		private OFNHookProcDelegate m_hookProc;

		//Fills OPENFILENAME structure with dialog's settings
		private unsafe void InitializeOFN()
		{
			m_hInstance = Marshal.GetHINSTANCE(typeof(SaveImageDialog).Module);
			// The delegate is kept in a field because native code calls it through a pointer, and
			// a delegate with no managed reference could be collected while the dialog is open.
			m_hookProc = new OFNHookProcDelegate(HookProc);
			m_ofn = new OpenFileName();
			m_ofn.lStructSize = Marshal.SizeOf(m_ofn);
			m_ofn.hInstance = m_hInstance;
			// "PNG|*.png|All|*.*" becomes "PNG\0*.png\0All\0*.*\0\0", the double-null-ended list
			// that Win32 expects, and AllocAnsi then adds one more '\0'.
			m_ofn.lpstrFilter = AllocAnsi((m_strFilter + "\0\0").Replace('|', '\0'), 0);
			m_ofn.nFilterIndex = m_nFilterIndex;
			// The file buffer is MAX_PATH bytes whatever the starting name, so the dialog can
			// write back a longer path; "b.png" uses 6 of the 260 bytes.
			m_ofn.lpstrFile = AllocAnsi(m_strFileName, MAX_PATH);
			m_ofn.nMaxFile = MAX_PATH;
			m_ofn.lpstrInitialDir = m_strInitialDir;
			m_ofn.lpstrTitle = m_strTitle;
			m_ofn.lpstrDefExt = m_strDefExt;
			m_ofn.lpfnHook = m_hookProc;
			m_ofn.lpTemplateName = new IntPtr(IDD_PREVIEW);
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
			return NativeMethods.GetSaveFileNameA(ofn);
		}

		//Gets the selected file or the open folder of the dialog
		private unsafe string GetDialogPath(HWND__* hdlg, uint message)
		{
			sbyte* buffer = stackalloc sbyte[MAX_PATH];
			// The message goes to the parent of hdlg, because the hook's template is a child of
			// the dialog; the parent fills the buffer with up to MAX_PATH ANSI characters.
			NativeMethods.SendMessageA(NativeMethods.GetParent(hdlg), message, MAX_PATH, new IntPtr(buffer));
			return Marshal.PtrToStringAnsi(new IntPtr(buffer));
		}

		//Handles the messages of the dialog
		private unsafe int HookProc(HWND__* hdlg, ushort uiMsg, uint wParam, IntPtr lParam)
		{
			switch (uiMsg)
			{
				case WM_INITDIALOG:
					ClearPreview(hdlg);
					if (!m_bShowPrevBtn)
						NativeMethods.SetWindowPos(NativeMethods.GetDlgItem(hdlg, 1002), null, 0, 0, 0, 0, SWP_HIDEWINDOW | SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER);
					break;
				case WM_DRAWITEM:
					DrawItem((tagDRAWITEMSTRUCT*)lParam);
					break;
				case WM_COMMAND:
					// The low word of wParam is the control ID and the high word is the
					// notification code.
					if ((wParam & 0xFFFF) == 1002 && (wParam >> 16) == BN_CLICKED)
						ShowPreview(GetDialogPath(hdlg, CDM_GETFILEPATH));
					break;
				case WM_NOTIFY:
					return OnNotify(hdlg, (_OFNOTIFYA*)lParam);
			}
			// Returning 0 leaves every message to the dialog's default handling.
			return 0;
		}

		//Handles the notifications of the dialog
		private unsafe int OnNotify(HWND__* hdlg, _OFNOTIFYA* notify)
		{
			switch (notify->hdr.code)
			{
				case CDN_SELCHANGE:
					ClearPreview(hdlg);
					m_previewImage = GetPreview(GetDialogPath(hdlg, CDM_GETFILEPATH));
					if (m_previewImage != null)
					{
						// The text carries its own '\0' because SetDlgItemTextA reads a null-ended
						// ANSI string; a 400 x 200 image shows "400 x 200".
						fixed (byte* text = Encoding.Default.GetBytes(m_previewImage.Width + " x " + m_previewImage.Height + "\0"))
							NativeMethods.SetDlgItemTextA(hdlg, 1001, (sbyte*)text);
						NativeMethods.EnableWindow(NativeMethods.GetDlgItem(hdlg, 1002), 1);
					}
					// The box is invalidated even when no preview was found, so DrawItem runs
					// again.
					NativeMethods.InvalidateRect(NativeMethods.GetDlgItem(hdlg, 1000), null, 1);
					break;
				case CDN_FILEOK:
					FileName = GetDialogPath(hdlg, CDM_GETFILEPATH);
					CancelEventArgs e = new CancelEventArgs();
					OnFileOk(e);
					if (e.Cancel)
					{
						//Keeps the dialog open
						NativeMethods.SetWindowLongA(hdlg, DWL_MSGRESULT, 1);
						// Returning 1 with a nonzero DWL_MSGRESULT makes the dialog refuse the OK
						// and stay open.
						return 1;
					}
					break;
				case CDN_FOLDERCHANGE:
					m_curFolder = GetDialogPath(hdlg, CDM_GETFOLDERPATH);
					OnFolderChanged(EventArgs.Empty);
					break;
				case CDN_TYPECHANGE:
					// The new index is read from the OPENFILENAME that the notification points to,
					// at the offset of nFilterIndex in the managed layout.
					FilterIndex = Marshal.ReadInt32(notify->lpOFN, (int)Marshal.OffsetOf(typeof(OpenFileName), "nFilterIndex"));
					break;
				case CDN_HELP:
					OnHelpRequest(EventArgs.Empty);
					break;
			}
			return 0;
		}

		//Gets the preview of the file: standard images loaded by the dialog itself, others by NeedRepaintPreview
		private Image GetPreview(string path)
		{
			if (m_bStandartRep && IsImageFile(path))
			{
				try
				{
					// A standard image that fails to load gives no preview, and NeedRepaintPreview
					// is not raised for it either.
					return Image.FromFile(path);
				}
				catch
				{
					return null;
				}
			}
			// The handler fills Preview; if it leaves it unset, the result is null.
			PreviewEventArgs e = new PreviewEventArgs(path);
			OnNeedRepaintPreview(e);
			return e.Preview;
		}

		//Draws the thumbnail centred in the preview box, and the preview button
		private unsafe void DrawItem(tagDRAWITEMSTRUCT* item)
		{
			tagRECT* rc = &item->rcItem;
			int width = rc->right - rc->left;
			int height = rc->bottom - rc->top;
			if (item->CtlID == 1000)
			{
				Bitmap thumb = (Bitmap)GetResampleThumb(m_previewImage, width, height);
				if (thumb == null)
					return;
				HDC__* hdcThumb = NativeMethods.CreateCompatibleDC(item->hDC);
				void* hbmThumb = thumb.GetHbitmap().ToPointer();
				void* hbmOld = NativeMethods.SelectObject(hdcThumb, hbmThumb);
				// The thumbnail is centred: one of 130 x 65 in a 130 x 110 box is drawn at left +
				// 0, top + 22.
				NativeMethods.BitBlt(item->hDC, rc->left + (width - thumb.Width) / 2, rc->top + (height - thumb.Height) / 2,
					thumb.Width, thumb.Height, hdcThumb, 0, 0, SRCCOPY);
				// The old bitmap goes back into the memory DC before the thumbnail bitmap and the
				// DC are deleted.
				NativeMethods.SelectObject(hdcThumb, hbmOld);
				NativeMethods.DeleteObject(hbmThumb);
				NativeMethods.DeleteDC(hdcThumb);
				thumb.Dispose();
			}
			else if (item->CtlID == 1002)
			{
				uint state = DFCS_BUTTONPUSH;
				if (NativeMethods.IsWindowEnabled(item->hwndItem) == 0)
					state |= DFCS_INACTIVE;
				NativeMethods.DrawFrameControl(item->hDC, rc, DFC_BUTTON, state);
				// Without m_btnIcon the system application icon is drawn, centred using the system
				// icon size.
				HICON__* icon = m_btnIcon != null ? (HICON__*)m_btnIcon.Handle.ToPointer() : NativeMethods.LoadIconA(null, (sbyte*)IDI_APPLICATION);
				NativeMethods.DrawIcon(item->hDC, rc->left + (width - SystemInformation.IconSize.Width) / 2,
					rc->top + (height - SystemInformation.IconSize.Height) / 2, icon);
			}
		}

		//Shows the preview image at its full size
		private void ShowPreview(string path)
		{
			using (Form form = new Form())
			{
				form.Text = path;
				form.ClientSize = m_previewImage.Size;
				form.BackgroundImage = m_previewImage;
				// ImageLayout.None draws the image unscaled at the top-left of a client area of
				// the same size.
				form.BackgroundImageLayout = ImageLayout.None;
				form.ShowDialog();
			}
		}
	}
}
