/*
 * Checks the preview panel by showing the demo form's dialogs on a 400 x 200 PNG and a text file,
 * both made in a fresh temporary folder for each test, and reading the drawing and control lines
 * that Stub.Play returns. Control 1000 is the thumbnail box, 1001 the size text and 1002 the
 * preview button.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PreviewDialogs.Tests
{
	public class PreviewTests : IDisposable
	{
		//The preview box of PreviewDialogs.rc
		private const int BoxWidth = 130, BoxHeight = 110;

		private readonly ImagePreview.form m_form = new ImagePreview.form();
		private readonly string m_folder = Stub.NewFolder();
		private readonly string m_image, m_text;

		public PreviewTests()
		{
			m_form.Show();
			m_image = Path.Combine(m_folder, "wide.png");
			using (Bitmap bitmap = new Bitmap(400, 200))
				bitmap.Save(m_image, ImageFormat.Png);
			m_text = Path.Combine(m_folder, "notes.txt");
			File.WriteAllText(m_text, "not an image");
		}

		public void Dispose()
		{
			m_form.Dispose();
			Directory.Delete(m_folder, true);
		}

		//An image shows its size and a centred thumbnail, and enables the preview button; a text file clears them
		[Fact]
		public void SelectedImageIsPreviewedAndTextFileClearsIt()
		{
			string[] lines = Stub.Play(Stub.Field<Button>(m_form, "showOpenBtn").PerformClick,
				"select " + m_image, "select " + m_text, "ok");
			int image = Array.IndexOf(lines, "select " + m_image), text = Array.IndexOf(lines, "select " + m_text);
			// Only the lines between the two selections are checked for the image, so lines from
			// the text file can't match.
			string[] imageLines = lines.Skip(image).Take(text - image).ToArray();
			// Fitted to the 130-wide box, the 400 x 200 image is expected at 130 x 65.
			int width = BoxWidth, height = BoxWidth / 2;
			Assert.Contains("text 1001 \"400 x 200\"", imageLines);
			Assert.Contains("enable 1002", imageLines);
			// Centring gives offsets of (130 - 130) / 2 = 0 and (110 - 65) / 2 = 22.
			Assert.Contains("BitBlt 1000 " + (BoxWidth - width) / 2 + " " + (BoxHeight - height) / 2 + " " + width + " " + height, imageLines);
			Assert.Contains("DrawFrameControl 1002", imageLines);

			string[] textLines = lines.Skip(text).ToArray();
			Assert.Contains("text 1001 \"\"", textLines);
			Assert.Contains("disable 1002", textLines);
			Assert.Contains("DrawFrameControl 1002 inactive", textLines);
			// After the text file is selected, no thumbnail is drawn and the button isn't enabled
			// again.
			Assert.DoesNotContain(textLines, line => line.StartsWith("BitBlt") || line.StartsWith("enable"));
			Assert.Equal("OK " + m_text, lines.Last());
		}

		//With StandartImagesRepaint the dialog loads standard images itself
		[Fact]
		public void StandartImagesArePreviewedWithoutNeedRepaintPreview()
		{
			OpenImageDialog dialog = Stub.Field<OpenImageDialog>(m_form, "openDialog");
			int raised = 0;
			dialog.NeedRepaintPreview += (sender, args) => raised++;
			// With this set, GetPreview loads the PNG itself, so the handler count stays at 0.
			dialog.StandartImagesRepaint = true;

			string[] lines = Stub.Play(() => dialog.ShowDialog(), "select " + m_image, "cancel");
			Assert.Contains("text 1001 \"400 x 200\"", lines);
			Assert.Equal(0, raised);
		}

		//The preview button shows the image at its full size; hidden, it can't be clicked
		[Fact]
		public void PreviewButtonShowsFullSizeImageUnlessHidden()
		{
			SaveImageDialog dialog = Stub.Field<SaveImageDialog>(m_form, "saveDialog");
			Form shown = null;
			Size size = Size.Empty;
			// ShowPreview's form is modal, so a timer ticking on the UI thread finds it by its
			// title, the file path, records its size and closes it.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += (sender, e) =>
			{
				shown = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Text == m_image);
				if (shown != null)
				{
					size = shown.ClientSize;
					shown.Close();
				}
			};
			timer.Start();
			string[] lines = Stub.Play(() => dialog.ShowDialog(), "select " + m_image, "preview", "cancel");
			Assert.NotNull(shown);
			Assert.Equal(new Size(400, 200), size);
			Assert.DoesNotContain("hide 1002", lines);

			dialog.ShowPreviewButton = false;
			// With the button hidden at WM_INITDIALOG, the click is refused and the button is
			// never drawn.
			lines = Stub.Play(() => dialog.ShowDialog(), "select " + m_image, "preview", "cancel");
			Assert.Contains("hide 1002", lines);
			Assert.Contains("preview: the button can't be clicked", lines);
			Assert.DoesNotContain(lines, line => line.StartsWith("DrawFrameControl"));
			timer.Stop();
		}
	}
}
