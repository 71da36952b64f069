/*
 * Wraps the kernel32 calls that load a native module, look up a function in it and release it,
 * logging each attempt and its result through both Logger2 and Log2 with format strings fetched
 * from ResourceStrings. Each public method catches any exception, logs it with the last Win32
 * error code and the exception text, and returns a failure value (IntPtr.Zero or false) instead of
 * throwing. The handle returned by LoadLibrary is the one GetProcAddress and FreeLibrary take.
 * MapPath can be applied to a module name first so that it ends in .dll.
 */
using System;
using System.Drawing.Imaging;

internal class NativeLibraryLoader2 : INativeLibrary
{
#region External Libraries

    /// <summary>
    /// SetLastError = true makes the runtime save the Win32 error of a failed call for GetLastError
    /// to read. BestFitMapping = false with ThrowOnUnmappableChar makes the marshaller throw on
    /// characters it cannot convert instead of substituting look-alikes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "LoadLibrary", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    private static extern IntPtr NativeLoadLibrary(string fileName);
    [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "FreeLibrary", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    private static extern bool NativeFreeLibrary(IntPtr hModule);
    /// <summary>
    /// No CharSet is given, so the function name is marshalled as an ANSI string, which is the only
    /// form kernel32's GetProcAddress accepts.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetProcAddress", SetLastError = true)]
    private static extern IntPtr NativeGetProcAddress(IntPtr hModule, string procName);

#endregion

    //Loads native module
    public IntPtr LoadLibrary(string fileName)
    {
        // Stays IntPtr.Zero if the native call throws, so a caller gets the same failure value for
        // an exception as for a failed load.
        IntPtr res = IntPtr.Zero;

        try
        {
            // The attempt is written to both loggers before the native call and the result after
            // it, so a failure can be matched to the file name.
            Logger2.Log(ResourceStrings.DecodeString("", 60720), new object[] { fileName });
            Log2.AppendLog(ResourceStrings.DecodeString("", 60720), new object[] { fileName });

            res = NativeLoadLibrary(fileName);
            
            if (res != IntPtr.Zero)
            {
                #region success trace

                Logger2.Log(ResourceStrings.DecodeString("", 60374), new object[] { fileName, res });
                Log2.AppendLog(ResourceStrings.DecodeString("", 60374), new object[] { fileName, res });

                #endregion
            }
            else
            {
                #region error trace

                // Read straight after the failed call, before any logging, so no other interop
                // call can replace the thread's saved error value.
                int errCode = GetLastError();
                
                Logger2.Log(ResourceStrings.DecodeString("", 58743), new object[] { fileName, errCode });
                Log2.AppendLog(ResourceStrings.DecodeString("", 58743), new object[] { fileName, errCode });

                #endregion
            }
        }
        catch (Exception ex)
        {
            #region fatal error trace

            // After logging, control falls through to return res. That is still IntPtr.Zero unless
            // the exception came from the success logging after the load had already worked, in
            // which case the valid handle is returned.
            int errCode = GetLastError();
                
            Logger2.Log(ResourceStrings.DecodeString("", 57348), new object[] { fileName, errCode, ex.ToString() });
            Log2.AppendLog(ResourceStrings.DecodeString("", 57348), new object[] { fileName, errCode, ex.ToString() });

            #endregion
        }

        return res;
    }

    //Releases native module
    public bool FreeLibrary(IntPtr libraryHandle)
    {
        bool success = false;

        try
        {
            Logger2.Log(ResourceStrings.DecodeString("", 58851), new object[] { libraryHandle });
            Log2.AppendLog(ResourceStrings.DecodeString("", 58851), new object[] { libraryHandle });

            success = NativeFreeLibrary(libraryHandle);

            if (success)
            {
            #region success trace

                Logger2.Log(ResourceStrings.DecodeString("", 57655), new object[] { libraryHandle });
                Log2.AppendLog(ResourceStrings.DecodeString("", 57655), new object[] { libraryHandle });

            #endregion
            }
            else
            {
            #region error trace

                Logger2.Log(ResourceStrings.DecodeString("", 58544), new object[] { libraryHandle });
                Log2.AppendLog(ResourceStrings.DecodeString("", 58544), new object[] { libraryHandle });

            #endregion
            }
            return success;
        }
        catch (Exception ex)
        {
        #region inner error trace

            int errCode = GetLastError();
                
            Logger2.Log(ResourceStrings.DecodeString("", 59204), new object[] { libraryHandle, errCode, ex.ToString() });
            Log2.AppendLog(ResourceStrings.DecodeString("", 59204), new object[] { libraryHandle, errCode, ex.ToString() });

        #endregion
                    
            // Any exception yields false, even if NativeFreeLibrary had already succeeded and only
            // the success logging threw, because success is not consulted here.
            return false;
        }        
    }

    //Returns address of function in native module
    public IntPtr GetProcAddress(IntPtr libraryHandle, string functionName)
    {
        // Unlike the other two methods, the attempt and a successful lookup go only to Logger2.
        // Only a failed lookup is also appended to Log2.
        try
        {
            Logger2.Log(ResourceStrings.DecodeString("", 60337), new object[] { functionName, libraryHandle });

            // IntPtr.Zero here means the module does not export that name. The catch block returns
            // the same value, so the result alone does not tell the two cases apart.
            IntPtr FunctionLocAddr = NativeGetProcAddress(libraryHandle, functionName);
            if (FunctionLocAddr != IntPtr.Zero)
            {
                Logger2.Log(ResourceStrings.DecodeString("", 57968), new object[] { functionName, FunctionLocAddr });
            }
            else
            {
                Logger2.Log(ResourceStrings.DecodeString("", 60231), new object[] { functionName, FunctionLocAddr });
                Log2.AppendLog(ResourceStrings.DecodeString("", 60231), new object[] { functionName, FunctionLocAddr });
            }
            return FunctionLocAddr;
        }
        catch (Exception ex)
        {
            #region trace

            int errCode = GetLastError();
                
            Logger2.Log(ResourceStrings.DecodeString("", 63145), new object[] { libraryHandle, errCode, ex.ToString() });
            Log2.AppendLog(ResourceStrings.DecodeString("", 63145), new object[] { libraryHandle, errCode, ex.ToString() });

            #endregion

            return IntPtr.Zero;
        }
    }

    /// <summary>
    /// Appends the extension only when it is missing, comparing case-insensitively: "codec" becomes
    /// "codec.dll", "codec.DLL" is returned unchanged, and null or empty input is returned as is.
    /// </summary>
    public string MapPath(string dllPath)
    {
        if (!string.IsNullOrEmpty(dllPath) && !dllPath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            return dllPath + ".dll";

        return dllPath;
    }

    /// <summary>
    /// Marshal.GetLastWin32Error returns the error saved for DllImport declarations marked
    /// SetLastError = true, which all three imports above are.
    /// </summary>
    private static int GetLastError()
    {
        return System.Runtime.InteropServices.Marshal.GetLastWin32Error();
    }
}
