/*
 * Classifies the host by probing a Wine-related environment variable and two winecfg paths, then
 * decides whether it counts as a server product. When those probes settle nothing, the answer
 * comes from the native GetVersionEx product type. Detection runs again on every IsServerProduct
 * read, and nothing is cached. The remaining properties read the service-pack string through the
 * same native call or pass through parts of Environment.OSVersion.Version.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;

internal static class OsVersion
{
    /// <summary>
    /// Mirrors the native extended version-info structure field for field, because GetVersionEx
    /// fills it in place through a reference; reordering or resizing any field would shift every
    /// later value. CsdVersion is marshalled as an inline fixed buffer of 128 characters.
    /// </summary>
    private struct OsVersionInfoEx
    {
        public Int32 StructSize;
        public Int32 MajorVersion;
        public Int32 MinorVersion;
        public Int32 BuildNumber;
        public Int32 PlatformId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public String CsdVersion;
        public Int16 ServicePackMajor;
        public Int16 ServicePackMinor;
        public Int16 SuiteMask;
        public Byte ProductType;
        public Byte Reserved;
    }

    private const Int32 VER_NT_WORKSTATION = 1;
    private const Int32 VER_NT_DOMAIN_CONTROLLER = 2;
    private const Int32 VER_NT_SERVER = 3;

    [DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
    internal static extern Boolean GetProductInfo(
        Int32 dwOSMajorVersion,
        Int32 dwOSMinorVersion,
        Int32 dwSpMajorVersion,
        Int32 dwSpMinorVersion,
        out Int32 pdwReturnedProductType
    );

    [DllImport("kernel32", CallingConvention = CallingConvention.Winapi)]
    private static extern Boolean GetVersionEx(
        ref OsVersionInfoEx osVersionInfo
    );

    /// <summary>
    /// Result of DetectInstallState; each value other than Unknown names which probe matched.
    /// </summary>
    public enum InstallState
    {
        Unknown = 0,

        Found = 1,

        Marked = 2,

        Legacy = 3
    }


    public static InstallState DetectInstallState()
    {
        // The probes run in a fixed order and the first decisive one wins: the environment
        // variable, then /usr/bin/winecfg, then /usr/local/bin/winecfg.
        var wineBaseDirectory = Environment.GetEnvironmentVariable("WINELOADERNOEXEC");

        if (!string.IsNullOrEmpty(wineBaseDirectory))
        {
            // Found needs a value that contains a doubled backslash and names an existing
            // directory; any other value falls through to the file probes.
            if (wineBaseDirectory.Contains("\\\\"))
            {
                if (Directory.Exists(wineBaseDirectory))
                    return InstallState.Found;
            }
        }

        if (File.Exists("/usr/bin/winecfg"))
        {
            // Once /usr/bin/winecfg exists, its verdict is final: Marked if its content begins
            // with the table string (case ignored), otherwise Unknown, so /usr/local/bin is never
            // checked. Read errors propagate to the caller.
            if (File.ReadAllText("/usr/bin/winecfg").StartsWith(StringTable.bdnr(307211), StringComparison.OrdinalIgnoreCase))
                return InstallState.Marked;
            return InstallState.Unknown;
        }

        if (File.Exists("/usr/local/bin/winecfg"))
            return InstallState.Legacy;
        
        return InstallState.Unknown;
    }

    public static bool IsServerProduct
    {
        get
        {
            var environ = DetectInstallState();
            // Marked and Legacy settle the answer outright, while Found and Unknown defer to the
            // native product type.
            switch (environ)
            {
                case InstallState.Marked:
                    return true;

                case InstallState.Legacy:
                    return false;

                default:
                    OsVersionInfoEx osVersionInfo = new OsVersionInfoEx();
                    // The size field must be set before the call, because the native side reads it
                    // to tell which structure layout it was given.
                    osVersionInfo.StructSize = Marshal.SizeOf(typeof(OsVersionInfoEx));
                    if (GetVersionEx(ref osVersionInfo))
                    {
                        // Server (3) and domain controller (2) both count as server products, and
                        // a workstation (1) gives false.
                        if (osVersionInfo.ProductType != VER_NT_SERVER)
                        {
                            return osVersionInfo.ProductType == VER_NT_DOMAIN_CONTROLLER;
                        }
                        return true;
                    }
                    return true;
            }
        }
    }

    /// <summary>
    /// Return the Custom Service Pack version string.
    /// </summary>
    public static string ServicePackName
    {
        get
        {
            string csdVersion = string.Empty;

            var osVersionInfo = new OsVersionInfoEx();
            osVersionInfo.StructSize = Marshal.SizeOf(typeof(OsVersionInfoEx));
            // When the call fails, the empty string set above is returned instead of the buffer
            // contents.
            if (GetVersionEx(ref osVersionInfo))
            {
                csdVersion = osVersionInfo.CsdVersion;
            }

            return csdVersion;
        }
    }

    /// <summary>
    /// Windows Build Number
    /// </summary>
    public static int BuildNumber
    {
        get
        {
            return Environment.OSVersion.Version.Build;
        }
    }

    public static string VersionText
    {
        get
        {
            return Environment.OSVersion.Version.ToString();
        }
    }

    public static System.Version Version
    {
        get
        {
            return Environment.OSVersion.Version;
        }
    }

    /// <summary>
    /// returns the major version number for the Environment
    /// </summary>
    public static int MajorVersion
    {
        get
        {
            return Environment.OSVersion.Version.Major;
        }
    }

    /// <summary>
    /// returns the minor version number for the Environment
    /// </summary>
    public static int MinorVersion
    {
        get
        {
            return Environment.OSVersion.Version.Minor;
        }
    }

    /// <summary>
    /// returns the revision version number for the Environment
    /// </summary>
    public static int RevisionNumber
    {
        get
        {
            // System.Version reports -1 for a component that was never set, so callers may see -1
            // here.
            return Environment.OSVersion.Version.Revision;
        }
    }
}
