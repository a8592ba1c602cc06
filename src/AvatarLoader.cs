/*
 * Gives the file dialog one filter, for .vrm avatar files.
 */
using ShellFileDialogs;

public class AvatarLoader
{
	public static Filter[] GetFileFilter()
	{
		return new Filter[] { new Filter("VRM avatar", "vrm") };
	}
}
