using System;
using System.IO;
using System.Reflection;

namespace PreviewDialogs.Tests
{
	//Plays the Win32 stand-in's dialog from a script of the user's actions
	internal static class Stub
	{
		//A new folder of the test's own
		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			return folder;
		}

		//Runs action with the user's script and gives the lines that the dialog printed
		public static string[] Play(Action action, params string[] script)
		{
			string input = Path.GetTempFileName(), output = Path.GetTempFileName();
			File.WriteAllLines(input, script);
			// The dialog reads its script and writes its lines through these paths while action
			// runs. They are process-wide, so two Play calls at once would clash.
			Environment.SetEnvironmentVariable("WIN32STUB_INPUT", input);
			Environment.SetEnvironmentVariable("WIN32STUB_OUTPUT", output);
			action();
			string[] lines = File.ReadAllLines(output);
			File.Delete(input);
			File.Delete(output);
			return lines;
		}

		//The button or dialog that ImagePreview's form holds in the field name
		public static T Field<T>(ImagePreview.form form, string name)
		{
			// Only non-public instance fields are found; a wrong name throws.
			return (T)typeof(ImagePreview.form).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}
	}
}
