/*
 * Reports operating-system facts from kernel32's GetVersionEx and from Environment.OSVersion.
 * IsModernWindows first asks GetEnvironmentKind, which probes an environment variable and two
 * files. Only the Unknown and Directory results go on to the version call. The private struct is
 * the buffer that GetVersionEx fills, so its field order and sizes must stay as declared.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

internal static class WindowsInfo
{
    [DllImport("kernel32", EntryPoint = "GetProductInfo")]
    internal static extern bool GetProductInfo(int osMajorVersion, int osMinorVersion, int spMajorVersion, int spMinorVersion, out int productType);

    [DllImport("kernel32", EntryPoint = "GetVersionEx")]
    private static extern bool GetVersionEx(ref OsVersionInfoEx versionInfo);

    public static bool IsModernWindows
    {
        get
        {
            DetectionResult kind = GetEnvironmentKind();
            // Marker and Sentinel decide outright. A failed GetVersionEx gives true. Otherwise the
            // result is true only for product type 2 (domain controller) or 3 (server), so
            // workstations give false.
            if (kind == DetectionResult.Marker)
            {
                return true;
            }
            if (kind == DetectionResult.Sentinel)
            {
                return false;
            }
            OsVersionInfoEx value = default(OsVersionInfoEx);
            // GetVersionEx needs the struct size set before the call. Marshal.SizeOf gives the
            // unmanaged size, including the inline string buffer.
            value.SizeOfStruct = Marshal.SizeOf(typeof(OsVersionInfoEx));
            if (!GetVersionEx(ref value))
            {
                return true;
            }
            if (value.ProductType == 3)
            {
                return true;
            }
            return value.ProductType == 2;
        }
    }

    public static string ServicePack
    {
        get
        {
            // Stays empty when the call fails.
            string result = string.Empty;
            OsVersionInfoEx value = default(OsVersionInfoEx);
            value.SizeOfStruct = Marshal.SizeOf(typeof(OsVersionInfoEx));
            if (GetVersionEx(ref value))
            {
                result = value.CsdVersion;
            }
            return result;
        }
    }

    private struct OsVersionInfoEx
    {
        public int SizeOfStruct;

        public int MajorVersion;

        public int MinorVersion;

        public int BuildNumber;

        public int PlatformId;

        /// <summary>
        /// Marshalled as a fixed 128-character buffer inside the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string CsdVersion;

        public short ServicePackMajor;

        public short ServicePackMinor;

        public short SuiteMask;

        public byte ProductType;

        public byte Reserved;
    }

    /// <summary>
    /// The results GetEnvironmentKind returns. Only Marker and Sentinel change IsModernWindows.
    /// </summary>
    public enum DetectionResult
    {
        Unknown = 0,
        Directory = 1,
        Marker = 2,
        Sentinel = 3
    }

    public static int BuildNumber
    {
        get
        {
            return Environment.OSVersion.Version.Build;
        }
    }

    public static string VersionString
    {
        get
        {
            return Environment.OSVersion.Version.ToString();
        }
    }

    public static Version VersionInfo
    {
        get
        {
            return Environment.OSVersion.Version;
        }
    }

    public static int MajorVersion
    {
        get
        {
            return Environment.OSVersion.Version.Major;
        }
    }

    public static int MinorVersion
    {
        get
        {
            return Environment.OSVersion.Version.Minor;
        }
    }

    public static int RevisionNumber
    {
        get
        {
            return Environment.OSVersion.Version.Revision;
        }
    }

    public static DetectionResult GetEnvironmentKind()
    {
        // The checks run in order and the first hit wins. First comes the ProgramW6432 folder,
        // which must contain a ResourceStrings value and exist. Then comes a file's leading text,
        // and finally a second file's existence.
        string text = Environment.GetEnvironmentVariable("ProgramW6432");
        if (!string.IsNullOrEmpty(text)
            && text.Contains(ResourceStrings.DecodeString("", 61842))
            && Directory.Exists(text))
        {
            return DetectionResult.Directory;
        }
        // When this file exists, the last check is never reached. If its text does not start with
        // the expected prefix (ignoring case), the method returns Unknown.
        if (File.Exists(ResourceStrings.DecodeString("", 61019)))
        {
            if (File.ReadAllText(ResourceStrings.DecodeString("", 61019))
                .StartsWith(ResourceStrings.DecodeString("", 61584), StringComparison.OrdinalIgnoreCase))
            {
                return DetectionResult.Marker;
            }
            return DetectionResult.Unknown;
        }
        if (File.Exists(ResourceStrings.DecodeString("", 60503)))
        {
            return DetectionResult.Sentinel;
        }
        return DetectionResult.Unknown;
    }
}
