using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;

namespace PreviewDialogs
{
	/// <summary>
	///SaveImageDialog displays a file save dialog with preview of selected image.
	/// </summary>
	[ToolboxBitmapAttribute(typeof(SaveImageDialog))]
	public partial class SaveImageDialog : System.ComponentModel.Component
	{
		//OPENFILENAME flags
		private const int OFN_OVERWRITEPROMPT = 0x00000002;
		private const int OFN_HIDEREADONLY = 0x00000004;
		private const int OFN_NOCHANGEDIR = 0x00000008;
		private const int OFN_SHOWHELP = 0x00000010;
		private const int OFN_ENABLEHOOK = 0x00000020;
		private const int OFN_ENABLETEMPLATE = 0x00000040;
		private const int OFN_NOVALIDATE = 0x00000100;
		private const int OFN_PATHMUSTEXIST = 0x00000800;
		private const int OFN_FILEMUSTEXIST = 0x00001000;
		private const int OFN_CREATEPROMPT = 0x00002000;
		private const int OFN_EXPLORER = 0x00080000;
		private const int OFN_NODEREFERENCELINKS = 0x00100000;
		private const int OFN_LONGNAMES = 0x00200000;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		//The file name to be displayed
		private string m_strFileName;
		//The filter to be displayed
		private string m_strFilter;
		//The current folder for dialog
		private string m_curFolder;
		//The initial directory for dialog
		private string m_strInitialDir;
		//The default file extension
		private string m_strDefExt;
		//The title to be displayed
		private string m_strTitle;
		//OPENFILENAME structure
		private OpenFileName m_ofn;
		//Preview image
		private System.Drawing.Image m_previewImage = null;
		//Holds current application's instance
		private IntPtr m_hInstance;
		/// <summary>
		/// Counts from 1, like the filter index of OPENFILENAME.
		/// </summary>
		private int m_nFilterIndex = 1;

		private bool m_bCheckFileExists = false;
		private bool m_bCheckPathExists = true;
		private bool m_bNoDerefLinks = false;
		private bool m_bCreatePrompt = false;
		private bool m_bRestoreDir = false;
		private bool m_bShowHelp = false;
		private bool m_bOverwritePrompt = true;
		private bool m_bShowPrevBtn = true;
		private bool m_bValidateNames = true;
		private bool m_bStandartRep = false;
		private Icon m_btnIcon = null;

		[Description("Occurs when the user clicks save button.")]
		public event FileOkHandler FileOk;
		[Description("Occurs when current folder changed.")]
		public event EventHandler FolderChanged;
		[Description("Occurs when the user clicks help button.")]
		public event EventHandler HelpRequest;
		[Description("Occurs when selected file in the dialog box changed and need repaint preview window.")]
		public event PreviewChangedHandler NeedRepaintPreview;

		#region "Constructors"
		/// <summary>
		/// Adding to the container lets the container dispose this dialog. Both constructors set
		/// the same defaults.
		/// </summary>
		public SaveImageDialog(System.ComponentModel.IContainer container)
		{

			/// <summary>
			/// Required for Windows.Forms Class Composition Designer support
			/// </summary>

			container.Add(this);
			InitializeComponent();
			// Only the first dialog creates the validator. Disposing any dialog clears it, and the
			// next dialog constructed creates a new one.
			if (LicenseValidator.Instance == null)
				//This will initialize LicenseValidator for this 
				//application domain.
				new LicenseValidator();

			m_bCheckFileExists = false;
			m_bCheckPathExists = true;
			m_bShowPrevBtn = true;
			m_bValidateNames = true;
			m_bOverwritePrompt = true;
			m_previewImage = null;
			//Init strings 
			m_strFileName = String.Empty;
			m_strFilter = String.Empty;
			m_curFolder = String.Empty;
			m_strInitialDir = String.Empty;
			m_strDefExt = String.Empty;
			m_strTitle = String.Empty;
			m_btnIcon = null;
			m_nFilterIndex = 1;

			//Init OPENFILENAME structure
			InitializeOFN();

		}

		public SaveImageDialog()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			if (LicenseValidator.Instance == null)
				//This will initialize LicenseValidator for this 
				//application domain.
				new LicenseValidator();

			m_bCheckFileExists = false;
			m_bCheckPathExists = true;
			m_bShowPrevBtn = true;
			m_bValidateNames = true;
			m_bOverwritePrompt = true;
			m_previewImage = null;
			//Init strings 
			m_strFileName = String.Empty;
			m_strFilter = String.Empty;
			m_curFolder = String.Empty;
			m_nFilterIndex = 1;
			m_strInitialDir = String.Empty;
			m_strDefExt = String.Empty;
			m_strTitle = String.Empty;
			m_btnIcon = null;

			//Init OPENFILENAME structure
			InitializeOFN();

		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Also disposes the icon given through PreviewButtonIcon, so the dialog owns that icon
			// once it is assigned.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
			if (m_previewImage != null)
			{
				m_previewImage.Dispose();
				m_previewImage = null;
			}
			if (m_btnIcon != null)
			{
				m_btnIcon.Dispose();
				m_btnIcon = null;
			}
			if (LicenseValidator.Instance != null)
				LicenseValidator.Instance.Dispose();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	
		#region "Private methods & functions"
		//Gets bitmap thumbnail by it's resampling.
		private Image GetResampleThumb(Image originalImage, int width, int height)
		{
			//test if there's a valid Image
			if (originalImage == null) 
			{ 
				// No image gives no thumbnail, and DrawItem then draws nothing.
				return null;
			}
		
			Bitmap bThumbnail;

			int nThumbHeight;
			int nThumbWidth;

			//test for missing parameters and set to defaults if necessary

			if(width<=0) 
			{ 
				// A zero or negative box size is treated as one pixel, so the ratios stay
				// positive.
				width = 1;
			}

			if(height<=0) 
			{ 
				height = 1;
			}

			// The smaller ratio fits the whole image and keeps its aspect: a 400x200 image in a
			// 200x150 box gives ratios 0.5 and 0.75, so 0.5 is used and the thumb is 200x100.
			// Smaller images are enlarged the same way.
			double dRatioX = (double)width / (double)originalImage.Width;
			double dRatioY = (double)height / (double)originalImage.Height;
			//decide which ratio to use
			if (dRatioX > dRatioY) 
			{ 
				nThumbWidth = (int)(originalImage.Width * dRatioY);
				nThumbHeight = (int)(originalImage.Height * dRatioY);
			} 
			else 
			{ 
				nThumbWidth = (int)(originalImage.Width * dRatioX);
				nThumbHeight = (int)(originalImage.Height * dRatioX);
			}
			//test for an zero sized image - this throws errors
			if (nThumbWidth == 0 || nThumbHeight == 0)
				return null;

			//create the bitmap

			bThumbnail = new Bitmap(nThumbWidth, nThumbHeight);

			//create the grahics object
			Graphics g = Graphics.FromImage(bThumbnail);

			//configure the graphics object

			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
	
			//create the destination rectangle

			Rectangle sRectangle;

			sRectangle = Rectangle.FromLTRB(0,0,bThumbnail.Width,bThumbnail.Height);

			//draw the thumb from the original image into the thumb rectangle object
			g.DrawImage(originalImage,sRectangle,0,0,originalImage.Width,originalImage.Height,GraphicsUnit.Pixel);

			//clear the the graphics object

			g.Dispose();

			//return the thumbnail
			return bThumbnail;
		}
		//Returns if current selected file in save dialog is an image.
		private bool IsImageFile(string file)
		{
			bool bRes = false;
			try
			{
				// A null path or one with invalid characters throws here and counts as not an
				// image. Only the extension is checked, not the contents.
				string ext = Path.GetExtension(file).ToLower();
				bRes = ext.Equals(".jpg");
				bRes = ext.Equals(".jpeg") | bRes;
				bRes = ext.Equals(".jpe") | bRes;
				bRes = ext.Equals(".jfif") | bRes;
				bRes = ext.Equals(".png") | bRes;
				bRes = ext.Equals(".tiff") | bRes;
				bRes = ext.Equals(".tif") | bRes;
				bRes = ext.Equals(".bmp") | bRes;
				bRes = ext.Equals(".dib") | bRes;
				bRes = ext.Equals(".wmf") | bRes;
				bRes = ext.Equals(".emf") | bRes;
				bRes = ext.Equals(".gif") | bRes;
			}
			catch
			{
				return false;
			}

			return bRes;
		}
		//When no image for preview, do all necessary things to clear screen
		private unsafe void ClearPreview(HWND__* hdlg)
		{
			if (m_previewImage != null)
			{
				m_previewImage.Dispose();
			}
			m_previewImage = null;
			// Button 1002 is enabled again only when a selection yields an image, so ShowPreview
			// never runs without one.
			NativeMethods.SetDlgItemTextA(hdlg, 1001, null);
			NativeMethods.EnableWindow(NativeMethods.GetDlgItem(hdlg, 1002), 0);
		}

		//All events invoking
		private void OnNeedRepaintPreview(PreviewEventArgs e)
		{
			// A null event means no subscribers. Without a NeedRepaintPreview handler,
			// non-standard files get no preview.
			if (NeedRepaintPreview != null)
				NeedRepaintPreview(this, e);
		}

		private void OnFileOk(CancelEventArgs e)
		{
			if (FileOk != null)
				FileOk(this, e);
		}

		private void OnHelpRequest(EventArgs e)
		{
			if (HelpRequest != null)
				HelpRequest(this, e);
		}

		private void OnFolderChanged(EventArgs e)
		{
			if (FolderChanged != null)
				FolderChanged(this, e);
		}

		#endregion
		//Property current folder
		[Browsable(false),DefaultValue(""),
		Description("Gets the current folder.")]
		public string CurrentFolder
		{
			get { return m_curFolder; }
		}
		//Property title
		[DefaultValue(""),Description("The string to display on the title bar of dialog.")]
		public string Title
		{
			get { return m_strTitle; }
			set { m_strTitle = value; }
		}
		//Property initial directory
		[DefaultValue(""),Description("The initial directory for the dialog.")]
		public string InitialDirectory
		{
			get { return m_strInitialDir; }
			set { m_strInitialDir = value; }
		}
		//Property file name
		[DefaultValue(""),Description("The file first shown in the dialog, or the last one selected by the user.")]
		public string FileName
		{
			// Holds the initial name before the dialog runs, and after it the last name the user
			// confirmed, even when a FileOk handler refused it.
			get { return m_strFileName; }
			set 
			{
				if (value == null)
				{
					m_strFileName= null;
				}
				else
				{
					m_strFileName = (string)value.Clone();
				}
			}
		}
		//Property default extension
		[DefaultValue(""),Description("The default file name extension.")]
		public string DefaultExt
		{
			get { return m_strDefExt; }
			set { m_strDefExt = value; }
		}
		//Property filter
		[DefaultValue(""),
		Description("The files filter to display in the dialog, for example Data files *.dat|*.dat|All files *.*|*.*")]
		public string Filter
		{
			get { return m_strFilter; }
			set { m_strFilter = value; }
		}
		//Property check file exists
		[DefaultValue(false),
		Description("Indicating whether the dialog box displays a warning if the user specifies a file name that does not exist.")]
		public bool CheckFileExists
		{
			get { return m_bCheckFileExists; }
			set { m_bCheckFileExists = value;}
		}
		//Property check path exists
		[DefaultValue(true),
		Description("Indicating whether the dialog box displays a warning if the user specifies a path that does not exist.")]
		public bool CheckPathExists
		{
			get { return m_bCheckPathExists; }
			set { m_bCheckPathExists = value; }
		}
		//Property dereference links
		[DefaultValue(true),
		Description("Indicating whether the dialog box returns the location of the file referenced by the shortcut or whether it returns the location of the shortcut (.lnk).")]
		public bool DereferenceLinks
		{
			// Stored inverted so that the field's default of false means links are dereferenced.
			get { return !m_bNoDerefLinks; }
			set { m_bNoDerefLinks = !value; } 
		}
		//Property create prompt
		[DefaultValue(false),
		Description("Indicating whether the dialog box prompts the user for permission to create a file if the user specifies a file that does not exist.")]
		public bool CreatePrompt
		{
			get { return m_bCreatePrompt; }
			set { m_bCreatePrompt = value; }
		}
		//Property restore directory
		[DefaultValue(false),
		Description("Indicating whether the dialog box restores the current directory before closing.")]
		public bool RestoreDirectory
		{
			get { return m_bRestoreDir; }
			set { m_bRestoreDir = value; }
		}
		//Property show help
		[DefaultValue(false),
		Description("Indicating whether the dialog box displays a Help button.")]
		public bool ShowHelp
		{
			get { return m_bShowHelp; }
			set { m_bShowHelp = value; }
		}
		//Property overwrite
		[DefaultValue(true),
		Description("Controls whether or not to prompt the user when an existing file is about to be overwritten.")]
		public bool OverwritePrompt
		{
			get { return m_bOverwritePrompt; }
			set { m_bOverwritePrompt = value; }
		}
		//Property show preview button
		[DefaultValue(true),
		Description("Indicating whether the preview button is visible.")]
		public bool ShowPreviewButton
		{
			get { return m_bShowPrevBtn; }
			set { m_bShowPrevBtn = value; }
		}
		//Property valid name
		[DefaultValue(true),
		Description("Indicating whether the dialog box accepts only valid Win32 file names.")]
		public bool ValidateNames
		{
			get { return m_bValidateNames; }
			set { m_bValidateNames = value; }
		}
		//Property index of filtered file type
		[DefaultValue(1),
		Description("Index of the filter currently selected in the file dialog box.")]
		public int FilterIndex
		{
			get { return m_nFilterIndex; }
			// Values below 1 become 1, for example 0 or -3.
			set { m_nFilterIndex = Math.Max(1, value); }
		}
		//Property standart image repaint
		[DefaultValue(false),
		Description("Indicates when preview box show images for standart formats(*.jpg, *.png, *.gif, *.tif, *.bmp, *.emf, *.wmf) without calling PreviewChanged event.")]
		public bool StandartImagesRepaint
		{
			get { return m_bStandartRep; }
			set { m_bStandartRep = value; }
		}
		//Property preview button icon
		[DefaultValue((Icon)null), 
		Description("Gets or sets icon for preview button.")]
		public Icon PreviewButtonIcon
		{
			get { return m_btnIcon; }
			// The dialog disposes this icon when it is disposed.
			set { m_btnIcon = value; }
		}

		//Shows file dialog and returns result
		public DialogResult ShowDialog()
		{
			//Init OPENFILENAME structure
			InitializeOFN();

			// The Explorer style, hook and template are needed for HookProc and the preview box.
			// With only CheckPathExists and ShowHelp added, the flags come to 0x00280874.
			m_ofn.Flags = OFN_LONGNAMES | OFN_EXPLORER | OFN_ENABLETEMPLATE | OFN_ENABLEHOOK | OFN_HIDEREADONLY;

			//Fill all necessary flags in OPENFILENAME structure
			if (RestoreDirectory)
			{
				m_ofn.Flags |= OFN_NOCHANGEDIR;
			}

			if (CheckFileExists)
			{
				m_ofn.Flags |= OFN_FILEMUSTEXIST;
			}

			if (CheckPathExists)
			{
				m_ofn.Flags |= OFN_PATHMUSTEXIST;
			}

			if (ShowHelp)
			{
				m_ofn.Flags |= OFN_SHOWHELP;
			}

			if (!DereferenceLinks)
			{
				m_ofn.Flags |= OFN_NODEREFERENCELINKS;
			}

			if (!ValidateNames)
			{
				m_ofn.Flags |= OFN_NOVALIDATE;
			}

			if (CreatePrompt)
			{
				m_ofn.Flags |= OFN_CREATEPROMPT;
			}

			if (OverwritePrompt)
			{
				m_ofn.Flags |= OFN_OVERWRITEPROMPT;
			}

			//Temporary association, for working our callback function GetActiveWindow must return a window
			//from which dialog box was invoked.
			unsafe { m_ofn.hwndOwner = new IntPtr(NativeMethods.GetActiveWindow()); }
    
			// A cancelled dialog and a failed call both give false, so both return Cancel.
			if (GetFileName(m_ofn) != true)
				return DialogResult.Cancel;
			else
				return DialogResult.OK;
		}

		#region "Delegates"
		/// <summary>
		/// Setting e.Cancel to true keeps the dialog open.
		/// </summary>
		public delegate void FileOkHandler(object sender, CancelEventArgs e);

		/// <summary>
		/// The handler sets args.Preview to an image for the file, or leaves it null.
		/// </summary>
		public delegate void PreviewChangedHandler(object sender, PreviewEventArgs args);

		#endregion
	}
}
