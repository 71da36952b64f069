/// <summary>
/// Reports facts about the running Windows version. IsServer and ServicePack call the native
/// GetVersionEx, which fills an OsVersionInfo struct after its size field is set. The numeric
/// version properties read Environment.OSVersion instead. Every property queries again on each
/// access, and nothing is cached.
/// </summary>
internal static class WindowsVersion {
    [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetProductInfo")]
    internal static extern bool GetProductInfo(int osMajorVersion, int osMinorVersion, int spMajorVersion, int spMinorVersion, out int productType);
    [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetVersionEx")]
    private static extern bool GetVersionEx(ref WindowsVersion.OsVersionInfo versionInfo);
    public static bool IsServer {
        get {
            WindowsVersion.OsVersionInfo info = default(WindowsVersion.OsVersionInfo);
            // The size must be written before the call so the API can tell which structure layout
            // it was given.
            info.StructSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WindowsVersion.OsVersionInfo));
            if (!GetVersionEx(ref info)) {
                // A failed call is treated as a server.
                return true;
            }
            // Product type 3 (server) and 2 (domain controller) count as server; 1 (workstation)
            // gives false.
            if (info.ProductType == 3) {
                return true;
            }
            return info.ProductType == 2;
        }
    }
    public static string ServicePack {
        get {
            string result = string.Empty;
            WindowsVersion.OsVersionInfo info = default(WindowsVersion.OsVersionInfo);
            info.StructSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WindowsVersion.OsVersionInfo));
            if (GetVersionEx(ref info)) {
                // If the call fails, the result stays an empty string.
                result = info.ServicePackText;
            }
            return result;
        }
    }
    public static int BuildNumber {
        get {
            return System.Environment.OSVersion.Version.Build;
        }
    }
    public static string VersionString {
        get {
            return System.Environment.OSVersion.Version.ToString();
        }
    }
    public static System.Version Version {
        get {
            return System.Environment.OSVersion.Version;
        }
    }
    public static int MajorVersion {
        get {
            return System.Environment.OSVersion.Version.Major;
        }
    }
    public static int MinorVersion {
        get {
            return System.Environment.OSVersion.Version.Minor;
        }
    }
    public static int RevisionNumber {
        get {
            return System.Environment.OSVersion.Version.Revision;
        }
    }
    /// <summary>
    /// The fields follow the native structure's order, since C# structs use sequential layout by
    /// default. The service pack text is marshalled as a fixed 128-character buffer.
    /// </summary>
    private struct OsVersionInfo {
        public int StructSize;
        public int MajorVersion;
        public int MinorVersion;
        public int BuildNumber;
        public int PlatformId;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        public string ServicePackText;
        public short ServicePackMajor;
        public short ServicePackMinor;
        public short SuiteMask;
        public byte ProductType;
        public byte Reserved;
    }
}
