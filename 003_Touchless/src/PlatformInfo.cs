/*
 * Extracts native helper libraries embedded as assembly resources into a folder under the user's
 * temp directory, loads them into the process, and answers per-thread questions about which of
 * them are present. The static constructor runs once, before first use of the type, and for each
 * of three libraries (OpenJpeg, LittleCMS and libwebp) picks the 32- or 64-bit variant from the
 * pointer size, reads its resource through ReadNativeLibraryResource, writes it to disk and loads
 * it, recording each handle in NativeMethods. Dispose frees the recorded handles. The availability
 * checks look only for the extracted file on disk and cache the answer per thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

internal class PlatformInfo : IDisposable
{
    /// <summary>
    /// These names serve both as the suffix of the embedded resource name and as the file name
    /// written to the temp folder, so renaming one requires renaming the embedded resource as well.
    /// </summary>
    public const string PdfExternsFileName = "pdfexterns.dll";
    public const string OpenJpegFileName = "openjpeg.dll";
    public const string OpenJpeg64FileName = "openjpeg64.dll";
    public const string BASE14NAME = "base14.dll";
    public const string LittleCMS = "lcms2.dll";
    public const string LittleCMS64 = "lcms264.dll";
    public const string LibWebpX86FileName = "libwebp_x86.dll";
    public const string LibWebpX64FileName = "libwebp_x64.dll";

    /// <summary>
    /// Per-thread caches: null means the check has not run yet on this thread, and a one-element
    /// array holds the answer; ThreadStatic fields start null on every thread, so each thread
    /// repeats the check once.
    /// </summary>
    [ThreadStatic]
    private static bool[] _externsDllIsLoaded;

    [ThreadStatic]
    private static bool[] _dddDllIsLoaded;

    [ThreadStatic]
    private static bool[] _jpxDllIsLoaded;

    [ThreadStatic]
    private static bool[] _lcmsDllIsLoaded;

    [ThreadStatic]
    private static bool[] _webpDllIsLoaded;

    /// <summary>
    /// Per thread, so a value set on one thread is not seen by others, which fall back to the
    /// executing assembly's folder.
    /// </summary>
    [ThreadStatic]
    public static String NativeDirectoryPath;

    [ThreadStatic]
    public static Assembly ResourceAssembly;

    [ThreadStatic]
    public static Assembly SecondaryAssembly;

    /// <summary>
    /// Set to true in the static constructor, so the availability checks look in the temp folder
    /// rather than NativeDirectory.
    /// </summary>
    public static readonly Boolean UseTempDirectory;

    internal static bool Is64Bit
    {
        get
        {
            // IntPtr is 8 bytes in a 64-bit process, so this reflects the process, not the
            // operating system; a 32-bit process on 64-bit Windows reports false.
            if (IntPtr.Size == 8)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Frees each native handle recorded by the static constructor and empties the list, so a
    /// second call does nothing. The handles are static, so disposing any instance unloads them for
    /// every user of the type, and since the static constructor runs only once they are not loaded
    /// again.
    /// </summary>
    public void Dispose()
    {
        foreach (IntPtr handle in NativeMethods._loadedHandles)
        {
            NativeMethods.FreeLibrary(handle);
        }
        NativeMethods._loadedHandles.Clear();
    }

    public static String NativeDirectory
    {
        get
        {
            String retVal = NativeDirectoryPath;

            // Lazily fills the per-thread path with the executing assembly's folder plus a
            // trailing backslash, so callers can append a file name directly; a value set through
            // the setter is kept.
            if (retVal == null)
                NativeDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";

            return NativeDirectoryPath;
        }

        set { NativeDirectoryPath = value; }
    }

    internal static String GetTempNativeDirectory()
    {
        // Returns the "bt" subfolder of the user's temp path, which the static constructor creates
        // and the availability checks read.
        return Path.Combine(Path.GetTempPath(), @"bt\");
    }

    /// <summary>
    /// Runs once, before the first use of any member of the type. Failures while extracting or
    /// loading a library are logged through Trace and swallowed, because an exception escaping a
    /// static constructor would leave the type unusable behind a TypeInitializationException.
    /// </summary>
    static PlatformInfo()
    {
        UseTempDirectory = true;

        String pathStr = GetTempNativeDirectory();
        // The folder must exist before File.Create below, which does not create missing
        // directories.
        if (!Directory.Exists(pathStr))
        {
            Directory.CreateDirectory(pathStr);
        }

        // Loading of dependent dlls.

        byte[] resData = null;

        // 32 bit
        if (!Is64Bit)
        {
            try
            {
                // 32-bit OpenJpeg: the same extract-then-load sequence is repeated below for each
                // library and bitness, differing only in the file name and resource.
                String fileName = Path.Combine(pathStr, OpenJpegFileName);

                try
                {
                    // Reads the whole embedded file into memory; if the resource is absent the
                    // read throws, the catch below logs it, and loading then depends on whether an
                    // earlier copy is already on disk.
                    resData = ReadNativeLibraryResource(NativeLibrary.OpenJpeg);

                    // File.Create overwrites any copy left by an earlier run, so a successful
                    // write replaces it with the embedded bytes.
                    FileStream fs = File.Create(fileName);
                    fs.Write(resData, 0, resData.Length);
                    fs.Close();

                    // Drops the reference so the buffer can be collected before the next library
                    // is read into the same variable.
                    resData = null;
                }
                catch (Exception ex)
                {
                    // A write failure is only logged; the load step below still runs if a file
                    // already exists at that path.
                    Trace.TraceError("Failed to write native library to file \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, 0, ex.ToString());
                }

                // Loading is attempted only when a file is present, which after a failed write may
                // be a copy from an earlier run.
                if (File.Exists(fileName) && !NativeMethods._loadedLibraries.Contains(fileName))
                {
                    try
                    {
                        IntPtr libHandle = NativeMethods.LoadLibrary(fileName);
                        // A zero handle means the load failed; nothing is recorded then, so
                        // Dispose has nothing to free for it.
                        if (libHandle != IntPtr.Zero)
                        {
                            // Records the library by name without extension and keeps the handle
                            // for Dispose to release.
                            NativeMethods._loadedLibraries.Add(Path.GetFileNameWithoutExtension(fileName));
                            NativeMethods._loadedHandles.Add(libHandle);
                        }
                        else
                        {
                            Trace.TraceError("Failed to load native library \"{0}\".", fileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Int32 lastError = Marshal.GetLastWin32Error();
                        Trace.TraceError("Failed to load native library \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, lastError, ex.ToString());
                    }
                }
            }
            catch
            {
            }
        }
        else
        {
            // 64 bit
            try
            {
                // 64-bit OpenJpeg, chosen when IntPtr is 8 bytes; same steps as the 32-bit block
                // with the openjpeg64.dll name and resource.
                String fileName = Path.Combine(pathStr, OpenJpeg64FileName);

                try
                {
                    resData = ReadNativeLibraryResource(NativeLibrary.OpenJpeg64);

                    FileStream fs = File.Create(fileName);
                    fs.Write(resData, 0, resData.Length);
                    fs.Close();

                    resData = null;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Failed to write native library to file \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, 0, ex.ToString());
                }

                if (File.Exists(fileName) && !NativeMethods._loadedLibraries.Contains(fileName))
                {
                    try
                    {
                        IntPtr libHandle = NativeMethods.LoadLibrary(fileName);
                        if (libHandle != IntPtr.Zero)
                        {
                            NativeMethods._loadedLibraries.Add(Path.GetFileNameWithoutExtension(fileName));
                            NativeMethods._loadedHandles.Add(libHandle);
                        }
                        else
                        {
                            Trace.TraceError("Failed to load native library \"{0}\".", fileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Int32 lastError = Marshal.GetLastWin32Error();
                        Trace.TraceError("Failed to load native library \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, lastError, ex.ToString());
                    }
                }
            }
            catch
            {
            }
        }

        // 32 bit
        if (!Is64Bit)
        {
            try
            {
                // 32-bit LittleCMS; this group runs after OpenJpeg has been attempted, whatever
                // the result of that attempt.
                String fileName = Path.Combine(pathStr, LittleCMS);

                try
                {
                    resData = ReadNativeLibraryResource(NativeLibrary.Lcms2);

                    FileStream fs = File.Create(fileName);
                    fs.Write(resData, 0, resData.Length);
                    fs.Close();

                    resData = null;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Failed to write native library to file \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, 0, ex.ToString());
                }

                if (File.Exists(fileName) && !NativeMethods._loadedLibraries.Contains(fileName))
                {
                    try
                    {
                        IntPtr libHandle = NativeMethods.LoadLibrary(fileName);
                        if (libHandle != IntPtr.Zero)
                        {
                            NativeMethods._loadedLibraries.Add(Path.GetFileNameWithoutExtension(fileName));
                            NativeMethods._loadedHandles.Add(libHandle);
                        }
                        else
                        {
                            Trace.TraceError("Failed to load native library \"{0}\".", fileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Int32 lastError = Marshal.GetLastWin32Error();
                        Trace.TraceError("Failed to load native library \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, lastError, ex.ToString());
                    }
                }
            }
            catch
            {
            }
        }
        else
        {
            // 64 bit
            try
            {
                // 64-bit LittleCMS, extracted as lcms264.dll from its own resource.
                String fileName = Path.Combine(pathStr, LittleCMS64);

                try
                {
                    resData = ReadNativeLibraryResource(NativeLibrary.Lcms264);

                    FileStream fs = File.Create(fileName);
                    fs.Write(resData, 0, resData.Length);
                    fs.Close();

                    resData = null;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Failed to write native library to file \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, 0, ex.ToString());
                }

                if (File.Exists(fileName) && !NativeMethods._loadedLibraries.Contains(fileName))
                {
                    try
                    {
                        IntPtr libHandle = NativeMethods.LoadLibrary(fileName);
                        if (libHandle != IntPtr.Zero)
                        {
                            NativeMethods._loadedLibraries.Add(Path.GetFileNameWithoutExtension(fileName));
                            NativeMethods._loadedHandles.Add(libHandle);
                        }
                        else
                        {
                            Trace.TraceError("Failed to load native library \"{0}\".", fileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Int32 lastError = Marshal.GetLastWin32Error();
                        Trace.TraceError("Failed to load native library \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, lastError, ex.ToString());
                    }
                }
            }
            catch
            {
            }
        }

        // Both 32 and 64 bit
        if (!Is64Bit)
        {
            try
            {
                // libwebp also has separate 32- and 64-bit files, so only the one matching Is64Bit
                // is written and loaded.
                String fileName = Path.Combine(pathStr, LibWebpX86FileName);

                try
                {
                    resData = ReadNativeLibraryResource(NativeLibrary.LibWebpX86);

                    FileStream fs = File.Create(fileName);
                    fs.Write(resData, 0, resData.Length);
                    fs.Close();

                    resData = null;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Failed to write native library to file \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, 0, ex.ToString());
                }

                if (File.Exists(fileName) && !NativeMethods._loadedLibraries.Contains(fileName))
                {
                    try
                    {
                        IntPtr libHandle = NativeMethods.LoadLibrary(fileName);
                        if (libHandle != IntPtr.Zero)
                        {
                            NativeMethods._loadedLibraries.Add(Path.GetFileNameWithoutExtension(fileName));
                            NativeMethods._loadedHandles.Add(libHandle);
                        }
                        else
                        {
                            Trace.TraceError("Failed to load native library \"{0}\".", fileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Int32 lastError = Marshal.GetLastWin32Error();
                        Trace.TraceError("Failed to load native library \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, lastError, ex.ToString());
                    }
                }
            }
            catch
            {
            }
        }
        else
        {
            try
            {
                // 64-bit libwebp, written as libwebp_x64.dll.
                String fileName = Path.Combine(pathStr, LibWebpX64FileName);

                try
                {
                    resData = ReadNativeLibraryResource(NativeLibrary.LibWebpX64);

                    FileStream fs = File.Create(fileName);
                    fs.Write(resData, 0, resData.Length);
                    fs.Close();

                    resData = null;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Failed to write native library to file \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, 0, ex.ToString());
                }

                if (File.Exists(fileName) && !NativeMethods._loadedLibraries.Contains(fileName))
                {
                    try
                    {
                        IntPtr libHandle = NativeMethods.LoadLibrary(fileName);
                        if (libHandle != IntPtr.Zero)
                        {
                            NativeMethods._loadedLibraries.Add(Path.GetFileNameWithoutExtension(fileName));
                            NativeMethods._loadedHandles.Add(libHandle);
                        }
                        else
                        {
                            Trace.TraceError("Failed to load native library \"{0}\".", fileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Int32 lastError = Marshal.GetLastWin32Error();
                        Trace.TraceError("Failed to load native library \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", fileName, lastError, ex.ToString());
                    }
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Maps a library enum value to its file name, then returns the bytes of the embedded resource
    /// named after the executing assembly and that file. Returns null for values without a file,
    /// such as None and PdfExterns.
    /// </summary>
    private static byte[] ReadNativeLibraryResource(NativeLibrary type)
    {
        byte[] IndexOfType = null;

        string objName = null;
        switch (type)
        {
            case NativeLibrary.OpenJpeg:
                objName = PlatformInfo.OpenJpegFileName;
                break;
            case NativeLibrary.OpenJpeg64:
                objName = PlatformInfo.OpenJpeg64FileName;
                break;
            case NativeLibrary.Lcms264:
                objName = PlatformInfo.LittleCMS64;
                break;
            case NativeLibrary.Lcms2:
                objName = PlatformInfo.LittleCMS;
                break;
            case NativeLibrary.LibWebpX64:
                objName = PlatformInfo.LibWebpX64FileName;
                break;
            case NativeLibrary.LibWebpX86:
                objName = PlatformInfo.LibWebpX86FileName;
                break;
            default:
                return null;
        }

        String assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
        Assembly.GetExecutingAssembly().GetManifestResourceNames();

        // The resource must be embedded under exactly this name, the assembly's simple name, a dot
        // and the file name; otherwise GetManifestResourceStream returns null and the read below
        // throws.
        Stream io = Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyName + "." + objName);

        try
        {
            IndexOfType = new byte[(Int32)io.Length];
            io.Seek(0, SeekOrigin.Begin);
            io.Read(IndexOfType, 0, IndexOfType.Length);
        }
        finally
        {
            // Disposes the stream even when reading throws; the null check covers a missing
            // resource.
            if (io != null)
                io.Dispose();
        }

        return IndexOfType;
    }

    /// <summary>
    /// Reports whether the OpenJpeg file for the current bitness exists in the temp folder; it
    /// checks the file on disk, not whether loading succeeded. The result is computed once per
    /// thread and cached, so a file added later is not noticed by a thread that already checked.
    /// </summary>
    public static Boolean IsOpenJpegAvailable()
    {
        Boolean[] returnValue = _jpxDllIsLoaded;

        if (returnValue == null)
        {
            // With UseTempDirectory set, this is the same folder the static constructor extracts
            // into.
            String pathStr = UseTempDirectory ? GetTempNativeDirectory() : NativeDirectory;

            // Only the variant matching the process bitness counts: a 64-bit process with just
            // openjpeg.dll present gets false.
            if ((Is64Bit && File.Exists(Path.Combine(pathStr, OpenJpeg64FileName))) ||
                (!Is64Bit && File.Exists(Path.Combine(pathStr, OpenJpegFileName))))
                _jpxDllIsLoaded = new Boolean[] { true };
            else
                _jpxDllIsLoaded = new Boolean[1];
        }

        return _jpxDllIsLoaded[0];
    }

    /// <summary>
    /// Creates the per-thread flag on first call; a newly created Boolean array holds false.
    /// </summary>
    public static Boolean IsPdfExternsLoaded()
    {
        if (_externsDllIsLoaded == null)
            _externsDllIsLoaded = new Boolean[1];

        return _externsDllIsLoaded[0];
    }

    /// <summary>
    /// Same per-thread, file-existence check as IsOpenJpegAvailable, for lcms2.dll or lcms264.dll.
    /// </summary>
    public static Boolean IsLcms2Available()
    {
        Boolean[] returnValue = _lcmsDllIsLoaded;

        if (returnValue == null)
        {
            String pathStr = UseTempDirectory ? GetTempNativeDirectory() : NativeDirectory;

            if ((Is64Bit && File.Exists(Path.Combine(pathStr, LittleCMS64))) ||
                (!Is64Bit && File.Exists(Path.Combine(pathStr, LittleCMS))))
                _lcmsDllIsLoaded = new Boolean[] { true };
            else
                _lcmsDllIsLoaded = new Boolean[1];
        }

        return _lcmsDllIsLoaded[0];
    }

    /// <summary>
    /// Same check for libwebp_x86.dll or libwebp_x64.dll, cached in its own per-thread flag.
    /// </summary>
    public static Boolean IsLibWebpAvailable()
    {
        Boolean[] returnValue = _webpDllIsLoaded;

        if (returnValue == null)
        {
            String pathStr = UseTempDirectory ? GetTempNativeDirectory() : NativeDirectory;

            if ((Is64Bit && File.Exists(Path.Combine(pathStr, LibWebpX64FileName))) ||
                (!Is64Bit && File.Exists(Path.Combine(pathStr, LibWebpX86FileName))))
                _webpDllIsLoaded = new Boolean[] { true };
            else
                _webpDllIsLoaded = new Boolean[1];
        }

        return _webpDllIsLoaded[0];
    }

    /// <summary>
    /// Identifies each embeddable library for ReadNativeLibraryResource; None and PdfExterns have
    /// no file mapping there and yield null.
    /// </summary>
    internal enum NativeLibrary : int
    {
        None = 0,
        PdfExterns = 1,
        OpenJpeg = 2,
        OpenJpeg64 = 3,
        Lcms2 = 4,
        Lcms264 = 5,
        LibWebpX86 = 6,
        LibWebpX64 = 7,
    }
}
