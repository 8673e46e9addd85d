using System.Windows.Forms;
using System.Security;
using System.Runtime.InteropServices;
using PreviewDialogs;

internal class NativeMethods
{
	//Calls Win32 API function

	[DllImport("Comdlg32.dll", CharSet=CharSet.Auto)]
	public static extern bool GetOpenFileNameA([In(), Out()] OpenFileName ofn);
	[DllImport("Comdlg32.dll", CharSet=CharSet.Auto)]
	public static extern bool GetSaveFileNameA([In(), Out()] OpenFileName ofn);
	[DllImport("User32.dll")]
	unsafe public static extern int SetWindowPos( HWND__* p0 , HWND__* p1 , int p2 , int p3 , int p4 , int p5 , uint p6 );
	[DllImport("User32.dll")]
	unsafe public static extern int GetWindowRect( HWND__* p0 , tagRECT* p1 );
	[DllImport("User32.dll")]
	unsafe public static extern HWND__* GetDlgItem( HWND__* p0 , int p1 );
	[DllImport("User32.dll")]
	unsafe public static extern int EnableWindow( HWND__* p0 , int p1 );
	[DllImport("User32.dll")]
	unsafe public static extern int SetDlgItemTextA( HWND__* p0 , int p1 , sbyte* p2 );
	[DllImport("GDI32.dll")]
	unsafe public static extern int DeleteObject( void* p0 );
	[DllImport("GDI32.dll")]
	unsafe public static extern int DeleteDC( HDC__* p0 );
	[DllImport("GDI32.dll")]
	unsafe public static extern int BitBlt( HDC__* p0 , int p1 , int p2 , int p3 , int p4 , HDC__* p5 , int p6 , int p7 , uint p8 );
	[DllImport("GDI32.dll")]
	unsafe public static extern void* SelectObject( HDC__* p0 , void* p1 );
	[DllImport("GDI32.dll")]
	unsafe public static extern HBITMAP__* CreateCompatibleBitmap( HDC__* p0 , int p1 , int p2 );
	[DllImport("User32.dll")]
	unsafe public static extern int GetClientRect( HWND__* p0 , tagRECT* p1 );
	[DllImport("GDI32.dll")]
	unsafe public static extern HDC__* CreateCompatibleDC( HDC__* p0 );
	[DllImport("User32.dll")]
	unsafe public static extern HDC__* GetDC( HWND__* p0 );
	[DllImport("User32.dll")]
	unsafe public static extern int InvalidateRect( HWND__* p0 , tagRECT* p1 , int p2 );
	[DllImport("User32.dll")]
	unsafe public static extern HWND__* GetParent( HWND__* p0 );
	[DllImport("User32.dll")]
	unsafe public static extern int SendMessageA( HWND__* p0, uint p1, uint p2, System.IntPtr p3 );
	[DllImport("User32.dll")]
	unsafe public static extern int SetPropA( HWND__* p0 , sbyte* p1 , void* p2 );
	[DllImport("User32.dll")]
	unsafe public static extern int SetWindowLongA( HWND__* p0 , int p1 , int p2 );
	[DllImport("User32.dll")]
	unsafe public static extern HWND__* GetDesktopWindow();
	[DllImport("User32.dll")]
	unsafe public static extern int DrawIcon( HDC__* p0 , int p1 , int p2 , HICON__* p3 );
	[DllImport("User32.dll")]
	unsafe public static extern HICON__* LoadIconA( HINSTANCE__* p0 , sbyte* p1 );
	[DllImport("User32.dll")]
	unsafe public static extern int DrawFrameControl( HDC__* p0 , tagRECT* p1 , uint p2 , uint p3 );
	[DllImport("User32.dll")]
	unsafe public static extern int IsWindowEnabled( HWND__* p0 );
	[DllImport("Comdlg32.dll")]
	unsafe public static extern uint CommDlgExtendedError();
	[DllImport("User32.dll")]
	unsafe public static extern HWND__* GetActiveWindow();

}
namespace PreviewDialogs
{
	unsafe internal delegate int OFNHookProcDelegate (HWND__* hdlg, ushort uiMsg, uint wParam, System.IntPtr lParam);
}
