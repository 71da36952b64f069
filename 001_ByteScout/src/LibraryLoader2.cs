/*
 * Loads native shared libraries through libdl's dlopen, dlsym, dlclose and dlerror to implement
 * INativeLibrary, logging each step through Logger2. LoadLibrary returns a handle, or zero on
 * failure, and GetProcAddress looks up function addresses in that handle. MapPath rewrites a name
 * string independently of the other methods.
 */
using System;
using System.Runtime.InteropServices;

internal class LibraryLoader2 : INativeLibrary
{
    /// <summary>
    /// RTLD_NOW makes dlopen resolve all undefined symbols during the call, so unresolved
    /// dependencies fail at load time rather than at first use.
    /// </summary>
    private const int RTLD_NOW = 2;

    [DllImport("libdl.so", EntryPoint = "dlopen")]
    private static extern IntPtr dlopen(string fileName, int flags);

    [DllImport("libdl.so", EntryPoint = "dlclose", CharSet = CharSet.Ansi,
     CallingConvention = CallingConvention.Cdecl)]
    private static extern int dlclose(IntPtr handle);

    [DllImport("libdl.so", EntryPoint = "dlsym", CharSet = CharSet.Ansi,
     CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr dlsym(IntPtr handle, string symbol);

    [DllImport("libdl.so", EntryPoint = "dlerror", CharSet = CharSet.Ansi,
     CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr dlerror();

    public IntPtr LoadLibrary(string fileName)
    {
        // Starting at zero means a call that throws, and is caught below, still returns zero to
        // the caller.
        IntPtr handle = IntPtr.Zero;
        try
        {
            Logger2.Log("Loading library \'{0}\'...", fileName);
            handle = dlopen(fileName, RTLD_NOW);
            if (handle != IntPtr.Zero)
            {
                Logger2.Log("Loaded library \'{0}\' at address {1}.", fileName, handle);
            }
            else
            {
                Logger2.Log("Failed to load library \'{0}\'.", fileName);
            }
        }
        catch (Exception loadLibEx)
        {
            IntPtr msgPtr = dlerror();
            Logger2.Log("Failed to load library \'{0}\': {1} ({2}).", fileName, msgPtr, loadLibEx.ToString());
        }

        return handle;
    }

    public bool FreeLibrary(IntPtr handle)
    {
        return dlclose(handle) != 0;
    }

    public IntPtr GetProcAddress(IntPtr libraryHandle, string functionName)
    {
        // Calling dlerror first clears any stale error, so the check after dlsym reflects only
        // this lookup.
        IntPtr msgPtr = dlerror();
        Logger2.Log("Loading function \'{0}\' from library at address {1}...", functionName, libraryHandle);
        IntPtr funcAddr = dlsym(libraryHandle, functionName);
        // dlsym can legitimately return zero for a symbol, so a pending dlerror message, not the
        // address, decides failure; any message throws.
        msgPtr = dlerror();
        if (msgPtr != IntPtr.Zero)
        {
            throw new Exception("Failed to get function pointer: " + Marshal.PtrToStringAnsi(msgPtr));
        }

        // Reached only when dlerror reported nothing, so this branch fires just for a zero
        // address.
        if (funcAddr == IntPtr.Zero || msgPtr != IntPtr.Zero)
        {
            Logger2.Log("Failed to load function [{0}] with address [{1}] -> [{2})].", functionName, funcAddr,
                msgPtr);
        }
        else
        {
            Logger2.Log("Loaded function \'{0}\' at address {1}.", functionName, funcAddr);
        }

        return funcAddr;
    }

    /// <summary>
    /// The do/while(false) acts as a breakable block; for example, "lib" becomes "lib:" then
    /// "./lib:", "./x:" is left unchanged, and null or empty input is returned as is.
    /// </summary>
    public string MapPath(string a)
    {
        bool isNullOrEmpty = string.IsNullOrEmpty(a);
        string result;
        do
        {
            if (isNullOrEmpty)
            {
                break;
            }

            bool flag = a.EndsWith(@":", StringComparison.OrdinalIgnoreCase);
            if (!flag)
            {
                a += @":";
            }

            if (a.StartsWith(@"./", StringComparison.OrdinalIgnoreCase))
            {
                break;
            }

            a = @"./" + a;
        } while (false);

        result = a;
        return result;
    }
}
