using System;
using System.Runtime.InteropServices;

namespace PreviewDialogs
{
	//Win32 OPENFILENAME structure for GetOpenFileNameA and GetSaveFileNameA
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
	internal class OpenFileName
	{
		public int lStructSize;
		public IntPtr hwndOwner;
		public IntPtr hInstance;
		public string lpstrFilter;
		public string lpstrCustomFilter;
		public int nMaxCustFilter;
		public int nFilterIndex;
		public string lpstrFile;
		public int nMaxFile;
		public string lpstrFileTitle;
		public int nMaxFileTitle;
		public string lpstrInitialDir;
		public string lpstrTitle;
		public int Flags;
		public short nFileOffset;
		public short nFileExtension;
		public string lpstrDefExt;
		public IntPtr lCustData;
		public OFNHookProcDelegate lpfnHook;
		public IntPtr lpTemplateName;
		public IntPtr pvReserved;
		public int dwReserved;
		public int FlagsEx;
	}

	//Opaque Win32 handles
	internal struct HWND__ { }
	internal struct HDC__ { }
	internal struct HBITMAP__ { }
	internal struct HICON__ { }
	internal struct HINSTANCE__ { }

	//Win32 RECT structure
	internal struct tagRECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
