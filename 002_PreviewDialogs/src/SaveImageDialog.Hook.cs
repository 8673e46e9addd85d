using System;
using System.Runtime.InteropServices;

namespace PreviewDialogs
{
	public partial class SaveImageDialog
	{
		private const int MAX_PATH = 260;

		//Fills OPENFILENAME structure with dialog's settings
		private void InitializeOFN()
		{
			m_hInstance = Marshal.GetHINSTANCE(typeof(SaveImageDialog).Module);
			m_ofn = new OpenFileName();
			m_ofn.lStructSize = Marshal.SizeOf(m_ofn);
			m_ofn.hInstance = m_hInstance;
			m_ofn.lpstrFilter = (m_strFilter + "\0\0").Replace('|', '\0');
			m_ofn.nFilterIndex = m_nFilterIndex;
			m_ofn.lpstrFile = m_strFileName + new String('\0', MAX_PATH);
			m_ofn.nMaxFile = MAX_PATH;
			m_ofn.lpstrInitialDir = m_strInitialDir;
			m_ofn.lpstrTitle = m_strTitle;
			m_ofn.lpstrDefExt = m_strDefExt;
		}

		//Shows Win32 save file dialog
		internal virtual bool GetFileName(OpenFileName ofn)
		{
			return Module1.GetSaveFileNameA(ofn);
		}
	}
}
