/*
 * Declares the native entry points that the preview dialogs call, covering the Win32 open and save
 * common dialogs, window and dialog-item control in User32, and GDI drawing. It also defines the
 * delegate signature for a common-dialog hook procedure. Most declarations use raw unsafe handle
 * pointers rather than IntPtr, so callers must run in an unsafe context.
 */
using System.Windows.Forms;
using System.Security;
using System.Runtime.InteropServices;
using PreviewDialogs;

internal class NativeMethods
{
	//Calls Win32 API function

	[DllImport("Comdlg32.dll", CharSet=CharSet.Auto)]
	public static extern bool GetOpenFileNameA([In(), Out()] OpenFileName ofn);
	/// <summary>
	/// Like the open call, it takes the OpenFileName object marshalled both ways, so the chosen
	/// path and filter index come back in that same object.
	/// </summary>
	[DllImport("Comdlg32.dll", CharSet=CharSet.Auto)]
	public static extern bool GetSaveFileNameA([In(), Out()] OpenFileName ofn);
	[DllImport("User32.dll")]
	unsafe public static extern int SetWindowPos( HWND__* hWnd , HWND__* hWndInsertAfter , int X , int Y , int cx , int cy , uint uFlags );
	[DllImport("User32.dll")]
	unsafe public static extern int GetWindowRect( HWND__* hWnd , tagRECT* lpRect );
	[DllImport("User32.dll")]
	unsafe public static extern HWND__* GetDlgItem( HWND__* hDlg , int nIDDlgItem );
	/// <summary>
	/// ClearPreview passes the handle from GetDlgItem straight into this call with 0, which
	/// disables dialog item 1002.
	/// </summary>
	[DllImport("User32.dll")]
	unsafe public static extern int EnableWindow( HWND__* hWnd , int bEnable );
	/// <summary>
	/// The string is an ANSI byte pointer; ClearPreview passes null to clear item 1001.
	/// </summary>
	[DllImport("User32.dll")]
	unsafe public static extern int SetDlgItemTextA( HWND__* hDlg , int nIDDlgItem , sbyte* lpString );
	[DllImport("GDI32.dll")]
	unsafe public static extern int DeleteObject( void* ho );
	[DllImport("GDI32.dll")]
	unsafe public static extern int DeleteDC( HDC__* hdc );
	[DllImport("GDI32.dll")]
	unsafe public static extern int BitBlt( HDC__* hdc , int x , int y , int cx , int cy , HDC__* hdcSrc , int x1 , int y1 , uint rop );
	[DllImport("GDI32.dll")]
	unsafe public static extern void* SelectObject( HDC__* hdc , void* h );
	/// <summary>
	/// A bitmap from this call is released with DeleteObject, after it has been selected out of any
	/// DC it was put into with SelectObject.
	/// </summary>
	[DllImport("GDI32.dll")]
	unsafe public static extern HBITMAP__* CreateCompatibleBitmap( HDC__* hdc , int cx , int cy );
	[DllImport("User32.dll")]
	unsafe public static extern int GetClientRect( HWND__* hWnd , tagRECT* lpRect );
	/// <summary>
	/// A memory DC from this call is released with DeleteDC, not with the function that pairs with
	/// GetDC.
	/// </summary>
	[DllImport("GDI32.dll")]
	unsafe public static extern HDC__* CreateCompatibleDC( HDC__* hdc );
	[DllImport("User32.dll")]
	unsafe public static extern HDC__* GetDC( HWND__* hWnd );
	[DllImport("User32.dll")]
	unsafe public static extern int InvalidateRect( HWND__* hWnd , tagRECT* lpRect , int bErase );
	[DllImport("User32.dll")]
	unsafe public static extern HWND__* GetParent( HWND__* hWnd );
	[DllImport("User32.dll")]
	unsafe public static extern int SendMessageA( HWND__* hWnd, uint Msg, uint wParam, System.IntPtr lParam );
	[DllImport("User32.dll")]
	unsafe public static extern int SetPropA( HWND__* hWnd , sbyte* lpString , void* hData );
	[DllImport("User32.dll")]
	unsafe public static extern int SetWindowLongA( HWND__* hWnd , int nIndex , int dwNewLong );
	[DllImport("User32.dll")]
	unsafe public static extern HWND__* GetDesktopWindow();
	[DllImport("User32.dll")]
	unsafe public static extern int DrawIcon( HDC__* hDC , int X , int Y , HICON__* hIcon );
	[DllImport("User32.dll")]
	unsafe public static extern HICON__* LoadIconA( HINSTANCE__* hInstance , sbyte* lpIconName );
	[DllImport("User32.dll")]
	unsafe public static extern int DrawFrameControl( HDC__* hdc , tagRECT* lprc , uint uType , uint uState );
	[DllImport("User32.dll")]
	unsafe public static extern int IsWindowEnabled( HWND__* hWnd );
	[DllImport("Comdlg32.dll")]
	unsafe public static extern uint CommDlgExtendedError();
	/// <summary>
	/// ShowDialog stores this handle in hwndOwner just before the dialog opens, so the dialog is
	/// owned by the window that was active at that moment.
	/// </summary>
	[DllImport("User32.dll")]
	unsafe public static extern HWND__* GetActiveWindow();

}
namespace PreviewDialogs
{
	/// <summary>
	/// Matches the hook signature the common dialog calls when ShowDialog sets OFN_ENABLEHOOK; the
	/// int result goes back to the dialog.
	/// </summary>
	unsafe internal delegate int OFNHookProcDelegate (HWND__* hdlg, ushort uiMsg, uint wParam, System.IntPtr lParam);
}
