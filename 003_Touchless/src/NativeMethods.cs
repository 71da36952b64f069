using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Loading of native libraries for PlatformInfo: the Win32 loader calls, the names of the
/// libraries loaded so far and their handles (freed together on dispose).
/// </summary>
internal static class NativeMethods
{
	internal static readonly List<string> _loadedLibraries = new List<string>();

	internal static readonly List<IntPtr> _loadedHandles = new List<IntPtr>();

	[DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
	internal static extern IntPtr LoadLibrary(string fileName);

	[DllImport("kernel32", SetLastError = true)]
	[return: MarshalAs(UnmanagedType.Bool)]
	internal static extern bool FreeLibrary(IntPtr handle);
}
