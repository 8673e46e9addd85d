using System;
using System.Drawing;

namespace PreviewDialogs
{
	/// <summary>
	///PreviewEventArgs holds the selected file and the image its handler gives for preview.
	/// </summary>
	public class PreviewEventArgs : EventArgs
	{
		//The selected file
		private string m_strPath;
		//Preview image, null for none
		private Image m_preview = null;

		public PreviewEventArgs(string path)
		{
			m_strPath = path;
		}

		//Property path of the selected file
		public string Path
		{
			get { return m_strPath; }
		}

		//Property preview image
		public Image Preview
		{
			get { return m_preview; }
			// Set by a NeedRepaintPreview handler; the dialog keeps the image and disposes it on
			// the next selection.
			set { m_preview = value; }
		}
	}
}
