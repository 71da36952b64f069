using System;
using System.Runtime.InteropServices;

/// <summary>
/// Gives a window the look of the system's file explorer where the system has visual themes.
/// </summary>
internal static class ThemeHelper
{
	[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
	private static extern int SetWindowTheme(IntPtr hWnd, string subAppName, string subIdList);

	/// <summary>
	/// Applies the explorer theme to the window; on systems without visual themes (anything but
	/// Windows Vista and later) the window keeps its look.
	/// </summary>
	public static void ApplyTheme(IntPtr handle)
	{
		if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major < 6)
			return;

		SetWindowTheme(handle, "explorer", null);
	}
}
