/*
 * Reports facts about the host operating system. DetectInstall classifies the environment by
 * checking, in turn, an environment variable that names a directory, the text of a file and the
 * existence of another file, and returns at the first check that settles the result.
 * IsServerEdition acts on that result first and falls back to the native GetVersionEx call, which
 * ServicePackName also uses. The remaining version properties read Environment.OSVersion.
 */
using System;
using System.Runtime.InteropServices;

internal static class WindowsVersion
{
  public static DetectionResult DetectInstall()
  {
    // FoundDirectory needs the variable to be non-empty, to contain the decoded text by a
    // case-sensitive match, and to name a directory that exists.
    string path = Environment.GetEnvironmentVariable(ResourceStrings.DecodeString("systemterm5", 57393));
    if (!string.IsNullOrEmpty(path) && path.Contains(ResourceStrings.DecodeString("\\windows\\system32", 58669)) && System.IO.Directory.Exists(path))
      return DetectionResult.FoundDirectory;
    // Once this file exists, its contents alone decide between FoundConfigured and Absent, so the
    // file check below is skipped; reading it can throw if the file cannot be opened.
    if (System.IO.File.Exists(ResourceStrings.DecodeString("/proc/version", 59217)))
    {
      if (System.IO.File.ReadAllText(ResourceStrings.DecodeString("/proc/version", 59217)).StartsWith(ResourceStrings.DecodeString("cygwin", 60692), StringComparison.OrdinalIgnoreCase))
        return DetectionResult.FoundConfigured;
      return DetectionResult.Absent;
    }
    if (System.IO.File.Exists(ResourceStrings.DecodeString("C:/WINDOWS/system32/lxss/lxss.dll", 58066)))
      return DetectionResult.FoundFile;
    return DetectionResult.Absent;
  }

  [DllImport("kernel32", EntryPoint = "GetProductInfo")]
  internal static extern bool GetProductInfo(int osMajorVersion, int osMinorVersion, int spMajorVersion, int spMinorVersion, out int productType);

  public static bool IsServerEdition
  {
    get
    {
      // FoundConfigured gives true and FoundFile gives false without calling into kernel32; Absent
      // and FoundDirectory fall through to the native query.
      switch (DetectInstall())
      {
        case DetectionResult.FoundConfigured:
          return true;
        case DetectionResult.FoundFile:
          return false;
        default:
          OsVersionInfoEx info = new OsVersionInfoEx();
          // GetVersionEx reads this size field to learn which structure it was given, so it must
          // be set before the call.
          info.InfoSize = Marshal.SizeOf(typeof (OsVersionInfoEx));
          if (GetVersionEx(ref info))
          {
            // A ProductType of 2 or 3 gives true and any other value gives false; a failed call
            // also gives true.
            if (info.ProductType != 3)
              return info.ProductType == 2;
            return true;
          }
          return true;
      }
    }
  }

  public static string ServicePackName
  {
    get
    {
      string str = string.Empty;
      OsVersionInfoEx info = new OsVersionInfoEx();
      info.InfoSize = Marshal.SizeOf(typeof (OsVersionInfoEx));
      // An empty string is returned when the call fails.
      if (GetVersionEx(ref info))
        str = info.ServicePackText;
      return str;
    }
  }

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

  public static int Revision
  {
    get
    {
      return Environment.OSVersion.Version.Revision;
    }
  }

  [DllImport("kernel32", EntryPoint = "GetVersionEx")]
  private static extern bool GetVersionEx(ref OsVersionInfoEx info);

  public enum DetectionResult
  {
    Absent,
    FoundDirectory,
    FoundConfigured,
    FoundFile,
  }

  /// <summary>
  /// Fields are laid out sequentially in declared order, so their order and sizes must match the
  /// native structure that GetVersionEx fills; ServicePackText is a fixed 128-character inline
  /// buffer.
  /// </summary>
  private struct OsVersionInfoEx
  {
    public int InfoSize;
    public int MajorVersionNumber;
    public int MinorVersionNumber;
    public int BuildNumberValue;
    public int PlatformId;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
    public string ServicePackText;
    public short ServicePackMajor;
    public short ServicePackMinor;
    public short SuiteMask;
    public byte ProductType;
    public byte Reserved;
  }
}
