using System;
using System.Runtime.InteropServices;

namespace PreviewDialogs
{
	//Win32 OPENFILENAME structure for GetOpenFileNameA and GetSaveFileNameA; lpstrFilter and lpstrFile
	//are buffers of their own, as their strings hold '\0's
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
	internal class OpenFileName
	{
		/// <summary>
		/// Laid out sequentially, so field order and types have to match OPENFILENAME exactly;
		/// lStructSize carries the resulting size.
		/// </summary>
		public int lStructSize;
		public IntPtr hwndOwner;
		public IntPtr hInstance;
		public IntPtr lpstrFilter;
		public string lpstrCustomFilter;
		public int nMaxCustFilter;
		public int nFilterIndex;
		public IntPtr lpstrFile;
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
		/// <summary>
		/// Marshaled as a function pointer that the dialog calls while it runs.
		/// </summary>
		public OFNHookProcDelegate lpfnHook;
		public IntPtr lpTemplateName;
		public IntPtr pvReserved;
		public int dwReserved;
		public int FlagsEx;

		//Frees the buffers of lpstrFilter and lpstrFile
		~OpenFileName()
		{
			// Each instance owns the buffers that InitializeOFN allocated for it.
			Marshal.FreeHGlobal(lpstrFilter);
			Marshal.FreeHGlobal(lpstrFile);
		}
	}

	//Opaque Win32 handles
	internal struct HWND__ { }
	internal struct HDC__ { }
	internal struct HBITMAP__ { }
	internal struct HICON__ { }
	internal struct HINSTANCE__ { }

	//Win32 NMHDR structure
	internal unsafe struct tagNMHDR
	{
		public HWND__* hwndFrom;
		public UIntPtr idFrom;
		/// <summary>
		/// An int, so that it compares directly with the negative CDN_ codes.
		/// </summary>
		public int code;
	}

	//Win32 OFNOTIFY structure, the lParam of the dialog's WM_NOTIFY
	internal struct _OFNOTIFYA
	{
		public tagNMHDR hdr;
		/// <summary>
		/// Pointer to the dialog's OPENFILENAME, read through Marshal at field offsets.
		/// </summary>
		public IntPtr lpOFN;
		public IntPtr pszFile;
	}

	//Win32 DRAWITEMSTRUCT structure, the lParam of WM_DRAWITEM
	internal unsafe struct tagDRAWITEMSTRUCT
	{
		public uint CtlType;
		public uint CtlID;
		public uint itemID;
		public uint itemAction;
		public uint itemState;
		public HWND__* hwndItem;
		public HDC__* hDC;
		public tagRECT rcItem;
		public UIntPtr itemData;
	}

	//Win32 RECT structure
	internal struct tagRECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
