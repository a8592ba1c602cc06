// Stand-in for the ShellFileDialogs library (the Windows shell's file dialog): the dialog is
// asked on the console, and the chosen path is read from standard input.
using System;
using System.Linq;

namespace ShellFileDialogs
{
	public class Filter
	{
		public string displayName;
		public string[] extensions;

		public Filter(string displayName, params string[] extensions)
		{
			this.displayName = displayName;
			this.extensions = extensions;
		}
	}

	public static class FileOpenDialog
	{
		// An empty line or the end of input is a cancel (null).
		public static string ShowSingleSelectDialog(IntPtr parentHWnd, string title, string initialDirectory, string defaultFileName, Filter[] filters, int? selectedFilterZeroBasedIndex)
		{
			Console.WriteLine(title + " in " + initialDirectory + ": " + string.Join("; ", filters.Select(f => f.displayName + " (*." + string.Join(", *.", f.extensions) + ")")));
			string path = Console.ReadLine();
			return string.IsNullOrEmpty(path) ? null : path;
		}
	}
}
