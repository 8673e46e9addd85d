using System.ComponentModel;

namespace PreviewDialogs
{
	/// <summary>
	///OpenImageDialog displays a file open dialog with preview of selected image.
	/// </summary>
	public class OpenImageDialog : SaveImageDialog
	{
		public OpenImageDialog(IContainer container) : base(container)
		{
			// Open dialogs refuse names of files that don't exist; ShowDialog turns this into
			// OFN_FILEMUSTEXIST.
			CheckFileExists = true;
		}

		//Shows Win32 open file dialog
		internal override bool GetFileName(OpenFileName ofn)
		{
			return NativeMethods.GetOpenFileNameA(ofn);
		}
	}
}
