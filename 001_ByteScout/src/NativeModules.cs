using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The native libraries that NativeLibraryLoader has loaded into the process: their names, their
/// module handles (freed by NativeLibraryLoader.Dispose), and the Windows calls that load and free
/// a library. Where kernel32 is missing (not Windows) Load throws DllNotFoundException, which the
/// loader catches.
/// </summary>
internal static class NativeModules
{
    public static readonly List<string> LoadedNames = new List<string>();
    public static readonly List<IntPtr> Handles = new List<IntPtr>();

    [DllImport("kernel32", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    private static extern IntPtr NativeLoadLibrary(string fileName);

    [DllImport("kernel32", EntryPoint = "FreeLibrary", SetLastError = true)]
    private static extern bool NativeFreeLibrary(IntPtr module);

    public static IntPtr Load(string path)
    {
        return NativeLoadLibrary(path);
    }

    public static bool Free(IntPtr handle)
    {
        return NativeFreeLibrary(handle);
    }
}
