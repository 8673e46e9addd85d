/*
 * Drives the demo form's open and save dialogs through Stub.Play, which feeds in a script of user
 * actions and returns the lines the dialog printed. Each test gets a new form and a fresh
 * temporary folder, and Dispose removes both; the dialogs are read from the form's private fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PreviewDialogs.Tests
{
	public class DialogTests : IDisposable
	{
		private readonly ImagePreview.form m_form = new ImagePreview.form();
		private readonly string m_folder = Stub.NewFolder();

		public DialogTests()
		{
			m_form.Show();
		}

		public void Dispose()
		{
			m_form.Dispose();
			Directory.Delete(m_folder, true);
		}

		//The program's buttons show their dialogs, which give back the chosen file, or Cancel
		[Theory]
		[InlineData("showOpenBtn", "openDialog", "GetOpenFileNameA", "Open image")]
		[InlineData("showSaveBtn", "saveDialog", "GetSaveFileNameA", "Save image")]
		public void ButtonShowsDialogThatGivesBackTheChosenFile(string button, string field, string function, string title)
		{
			SaveImageDialog dialog = Stub.Field<SaveImageDialog>(m_form, field);
			string file = Path.Combine(m_folder, "a.png");
			// The file must exist because the open dialog checks for it; it is left empty because
			// no preview is checked here.
			File.WriteAllText(file, "");

			string[] lines = Stub.Play(Stub.Field<Button>(m_form, button).PerformClick, "select " + file, "ok");
			// The first printed line names the Win32 call, followed by the title, filter and
			// filter index it was given.
			Assert.StartsWith(function + " title \"" + title + "\" filter \"" + dialog.Filter + "|\" index 1", lines[0]);
			Assert.Equal("OK " + file, lines.Last());
			Assert.Equal(file, dialog.FileName);

			DialogResult result = DialogResult.None;
			lines = Stub.Play(() => result = dialog.ShowDialog(), "select " + file, "cancel");
			Assert.Equal(DialogResult.Cancel, result);
			Assert.Equal("Cancel", lines.Last());

			//A new file name is refused by open, and taken by save
			Stub.Play(() => result = dialog.ShowDialog(), "select " + Path.Combine(m_folder, "new.png"), "ok");
			// OpenImageDialog sets CheckFileExists, so new.png is refused and the run ends in
			// Cancel, while the save dialog accepts it.
			Assert.Equal(dialog is OpenImageDialog ? DialogResult.Cancel : DialogResult.OK, result);
		}

		//Settings reach the dialog; the folder, filter and help that the user picks come back
		[Fact]
		public void SettingsReachTheDialogAndUsersChoicesComeBack()
		{
			OpenImageDialog dialog = Stub.Field<OpenImageDialog>(m_form, "openDialog");
			string subfolder = Directory.CreateDirectory(Path.Combine(m_folder, "sub")).FullName;
			string folders = "";
			bool help = false;
			dialog.FolderChanged += (sender, e) => folders += dialog.CurrentFolder + ";";
			dialog.HelpRequest += (sender, e) => help = true;
			dialog.Title = "Pick";
			dialog.Filter = "PNG|*.png|All|*.*";
			dialog.FilterIndex = 1;
			dialog.InitialDirectory = m_folder;
			dialog.FileName = "b.png";
			dialog.DefaultExt = "png";
			dialog.ShowHelp = true;
			dialog.CheckFileExists = false;
			dialog.OverwritePrompt = false;

			// Selecting the subfolder raises a folder change, "type 2" raises a filter change and
			// "help" raises a help request.
			string[] lines = Stub.Play(() => dialog.ShowDialog(), "select " + subfolder, "type 2", "help", "cancel");
			Assert.Equal("GetOpenFileNameA title \"Pick\" filter \"PNG|*.png|All|*.*|\" index 1 folder \"" + m_folder +
				"\" file \"b.png\" ext \"png\" flags 0x00280874", lines[0]);
			// FolderChanged is also raised for the initial folder, before the subfolder.
			Assert.Equal(m_folder + ";" + subfolder + ";", folders);
			Assert.Equal(subfolder, dialog.CurrentFolder);
			Assert.Equal(2, dialog.FilterIndex);
			Assert.True(help);
		}

		//A FileOk handler that cancels keeps the dialog open until the next ok
		[Fact]
		public void FileOkHandlerThatCancelsKeepsTheDialogOpen()
		{
			SaveImageDialog dialog = Stub.Field<SaveImageDialog>(m_form, "saveDialog");
			string file = Path.Combine(m_folder, "a.txt");
			int calls = 0;
			// Only the first call cancels: ++calls is 1 then, and 2 on the next ok.
			dialog.FileOk += (sender, e) => e.Cancel = ++calls == 1;
			DialogResult result = DialogResult.None;

			string[] lines = Stub.Play(() => result = dialog.ShowDialog(), "select " + file, "ok", "ok");
			Assert.Equal(2, calls);
			Assert.Equal(DialogResult.OK, result);
			// A single OK line shows that the first, cancelled ok left the dialog open.
			Assert.Equal(new[] { "OK " + file }, lines.Where(line => line.StartsWith("OK ")));
		}
	}
}
