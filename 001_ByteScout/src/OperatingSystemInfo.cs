using System;
using System.Runtime.InteropServices;

/// <summary>
/// Operating system information.
/// </summary>
internal static class OperatingSystemInfo {
    /// <summary>
    /// Product type of the operating system - domain controller.
    /// </summary>
    private const int VER_NT_DOMAIN_CONTROLLER = 0x0000002;

    /// <summary>
    /// Product type of the operating system - server.
    /// </summary>
    private const int VER_NT_SERVER = 0x0000003;

    /// <summary>
    /// Declared but not called by the code here.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = false)]
    internal static extern bool GetProductInfo(int dwOSMajorVersion, int dwOSMinorVersion, int dwSpMajorVersion, int dwSpMinorVersion, out int pdwReturnedProductType);

    [DllImport("kernel32.dll")]
    private static extern bool GetVersionEx(ref OsVersionInfo osVersionInfo);

    /// <summary>
    /// Gets a value indicating whether the operating system is a server or a domain controller.
    /// </summary>
    public static bool IsServerOperatingSystem {
        // Returns true when GetVersionEx fails, so a failed query is treated as a server.
        get {
            OsVersionInfo osvi = new OsVersionInfo();
            // GetVersionEx needs InfoSize set to the size of the extended struct. That size is
            // what lets it fill the service-pack, suite and product-type fields.
            osvi.InfoSize = Marshal.SizeOf(typeof(OsVersionInfo));
            if (!OperatingSystemInfo.GetVersionEx(ref osvi)) {
                return true;
            }

            if (osvi.ProductType == VER_NT_SERVER) {
                return true;
            }

            // Product type 1, a workstation, and any other value yield false.
            return osvi.ProductType == VER_NT_DOMAIN_CONTROLLER;
        }
    }

    /// <summary>
    /// Gets the name of the installed service pack.
    /// </summary>
    public static string ServicePackName {
        // Returns an empty string if the query fails. On success it returns whatever service-pack
        // text the system reports, which can be empty.
        get {
            string dwProductSuite = string.Empty;

            OsVersionInfo osvi = new OsVersionInfo();
            osvi.InfoSize = Marshal.SizeOf(typeof(OsVersionInfo));
            if (!OperatingSystemInfo.GetVersionEx(ref osvi)) {
                return dwProductSuite;
            }

            dwProductSuite = osvi.ServicePack;

            return dwProductSuite;
        }
    }

    /// <summary>
    /// Gets the build of the operating system.
    /// </summary>
    public static int OsBuildNumber {
        get {
            // Environment.OSVersion can report a lower version than the real one when the
            // application has no compatibility manifest. These properties can therefore disagree
            // with what GetVersionEx returns.
            return Environment.OSVersion.Version.Build;
        }
    }

    /// <summary>
    /// Gets the version of the operating system.
    /// </summary>
    public static string OsVersionString {
        get {
            return Environment.OSVersion.Version.ToString();
        }
    }

    /// <summary>
    /// Gets the operating system version.
    /// </summary>
    public static Version OsVersion {
        get {
            return Environment.OSVersion.Version;
        }
    }

    /// <summary>
    /// Gets the major version of the OS.
    /// </summary>
    public static int OsMajorVersion {
        get {
            return Environment.OSVersion.Version.Major;
        }
    }

    /// <summary>
    /// Gets the minor version of the OS.
    /// </summary>
    public static int OsMinorVersion {
        get {
            return Environment.OSVersion.Version.Minor;
        }
    }

    /// <summary>
    /// Gets the revision of the OS.
    /// </summary>
    public static int OsRevision {
        get {
            return Environment.OSVersion.Version.Revision;
        }
    }

    /// <summary>
    /// Operating system version information.
    /// </summary>
    private struct OsVersionInfo {
        /// <summary>
        /// The size of this structure in bytes.
        /// </summary>
        public int InfoSize;

        /// <summary>
        /// The major version of the operating system.
        /// </summary>
        public int MajorVersion;

        /// <summary>
        /// The minor version of the operating system.
        /// </summary>
        public int MinorVersion;

        /// <summary>
        /// The build of the operating system.
        /// </summary>
        public int BuildNumber;

        /// <summary>
        /// The platform of the operating system.
        /// </summary>
        public int PlatformId;

        /// <summary>
        /// The name of the latest installed service pack.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string ServicePack;

        /// <summary>
        /// The service pack major of the operating system.
        /// </summary>
        public short ServicePackMajor;

        /// <summary>
        /// The service pack minor of the operating system.
        /// </summary>
        public short ServicePackMinor;

        /// <summary>
        /// The product suites available on the system.
        /// </summary>
        public short SuiteMask;

        /// <summary>
        /// The product type of the operating system.
        /// </summary>
        public byte ProductType;

        /// <summary>
        /// Reserved.
        /// </summary>
        public byte Reserved;
    }
}
