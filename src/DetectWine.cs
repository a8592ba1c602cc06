using System;
using System.Runtime.InteropServices;

/// <summary>
/// Whether the program runs under Wine, found once.
/// </summary>
public class DetectWine
{
	public static bool wineDetected = Detect();

	// Wine's ntdll exports wine_get_version; elsewhere ntdll lacks it or does not load at all.
	static bool Detect()
	{
		return NativeLibrary.TryLoad("ntdll.dll", out IntPtr ntdll) && NativeLibrary.TryGetExport(ntdll, "wine_get_version", out _);
	}
}
