using System;
using System.Drawing;
using System.Windows.Forms;
using PreviewDialogs;

namespace ImagePreview
{
	/// <summary>
	/// Form with extended file dialogs.
	/// </summary>
	public class form : Form
	{
		/// <summary>
		/// Required field of designer.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private OpenImageDialog openDialog;
	    private Button showOpenBtn;
	    private Button showSaveBtn;
	    private SaveImageDialog saveDialog;

		/// <summary>
		/// General constructor.
		/// </summary>
		public form()
		{
			//
			// Required constructor call.
			//
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		//
		// Method needed for support of the code editor. Do not edit
		// content this method with code editor.
		//
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.showOpenBtn = new System.Windows.Forms.Button();
			this.showSaveBtn = new System.Windows.Forms.Button();
			this.openDialog = new PreviewDialogs.OpenImageDialog(this.components);
			this.saveDialog = new PreviewDialogs.SaveImageDialog(this.components);
			this.SuspendLayout();
			// 
			// showOpenBtn
			// 
			this.showOpenBtn.Location = new System.Drawing.Point(32, 8);
			this.showOpenBtn.Name = "showOpenBtn";
			this.showOpenBtn.Size = new System.Drawing.Size(280, 23);
			this.showOpenBtn.TabIndex = 0;
			this.showOpenBtn.Text = "Show open dialog";
			this.showOpenBtn.Click += new System.EventHandler(this.showOpenBtn_Click);
			// 
			// showSaveBtn
			// 
			this.showSaveBtn.Location = new System.Drawing.Point(32, 40);
			this.showSaveBtn.Name = "showSaveBtn";
			this.showSaveBtn.Size = new System.Drawing.Size(280, 23);
			this.showSaveBtn.TabIndex = 1;
			this.showSaveBtn.Text = "Show save dialog";
			this.showSaveBtn.Click += new System.EventHandler(this.showSaveBtn_Click);
			// 
			// openDialog
			// 
			this.openDialog.Filter = "All images(*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.tiff;*.tif;*.gif;*.bmp;*.dib;*.wmf;*" +
				".emf)|*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.tiff;*.tif;*.gif;*.bmp;*.dib|JPEG (*.jpg;" +
				"*.jpeg;*.jpe;*.jfif)|*.jpg;*.jpeg;*.jpe;*.jfif|PNG (*.png)|*.png|GIF (*.gif)|*.gi" +
				"f|TIFF (*.tiff;*.tif)|*.tiff;*.tif|BMP (*.bmp;*.dib)|*.bmp;*.dib|Media files(*.em" +
				"f;*.wmf)|*.emf;*.wmf|All files (*.*)|*.*";
			this.openDialog.Title = "Open image";
			this.openDialog.NeedRepaintPreview += new PreviewDialogs.OpenImageDialog.PreviewChangedHandler(this.openDialog_NeedRepaintPreview);
			// 
			// saveDialog
			// 
			this.saveDialog.Filter = "All images(*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.tiff;*.tif;*.gif;*.bmp;*.dib;*.wmf;*" +
				".emf)|*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.tiff;*.tif;*.gif;*.bmp;*.dib|JPEG (*.jpg;" +
				"*.jpeg;*.jpe;*.jfif)|*.jpg;*.jpeg;*.jpe;*.jfif|PNG (*.png)|*.png|GIF (*.gif)|*.gi" +
				"f|TIFF (*.tiff;*.tif)|*.tiff;*.tif|BMP (*.bmp;*.dib)|*.bmp;*.dib|Media files(*.em" +
				"f;*.wmf)|*.emf;*.wmf|All files (*.*)|*.*";
			this.saveDialog.Title = "Save image";
			this.saveDialog.NeedRepaintPreview += new PreviewDialogs.SaveImageDialog.PreviewChangedHandler(this.openDialog_NeedRepaintPreview);
			// 
			// form
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(336, 77);
			this.Controls.Add(this.showSaveBtn);
			this.Controls.Add(this.showOpenBtn);
			this.Name = "form";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Image preview demo";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Application entry point.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new form());
		}

	    private void showOpenBtn_Click(object sender, EventArgs e)
	    {
	        this.openDialog.ShowDialog();
	    }

	    private void showSaveBtn_Click(object sender, EventArgs e)
	    {
	        this.saveDialog.ShowDialog();
	    }

	    private void openDialog_NeedRepaintPreview(object sender, PreviewDialogs.PreviewEventArgs args) {
            try  {
                args.Preview = Image.FromFile(args.Path);
            }
            catch
            {
                args.Preview = null;
            }
        }
	}
}
