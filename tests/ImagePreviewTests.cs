using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PreviewDialogs.Tests
{
	public class ImagePreviewTests
	{
		//The program starts to its main window with its two buttons
		[Fact]
		public void StartShowsMainWindowWithItsButtons()
		{
			using (ImagePreview.form form = new ImagePreview.form())
			{
				form.Show();
				Assert.Equal("Image preview demo", form.Text);
				// Only visible buttons count, so a hidden button with the same text won't pass.
				string[] buttons = form.Controls.OfType<Button>().Where(b => b.Visible).Select(b => b.Text).ToArray();
				Assert.Contains("Show open dialog", buttons);
				Assert.Contains("Show save dialog", buttons);
			}
		}
	}
}
