/*
 * Reports operating system details. Server detection and the service-pack text come from the Win32
 * GetVersionEx call through P/Invoke, while the version numbers come from Environment.OSVersion.
 */
using System;
using System.Runtime.InteropServices;

internal static class RuntimeFlags
{
	private const int VerNtDomainController = 2;

	private const int VerNtServer = 3;

	public static bool IsWindowsServer
	{
		get
		{
			OsVersionInfo versionInfo = default(OsVersionInfo);
			// GetVersionEx reads StructSize to decide which layout it is filling, so it has to be
			// set before the call.
			versionInfo.StructSize = Marshal.SizeOf(typeof(OsVersionInfo));
			if (!GetVersionEx(ref versionInfo))
			{
				// If the call fails, the machine is treated as a server.
				return true;
			}
			// Product types 3 and 2 both report true, and any other value reports false.
			if (versionInfo.ProductType != VerNtServer)
			{
				return versionInfo.ProductType == VerNtDomainController;
			}
			return true;
		}
	}

	public static string ProductName
	{
		get
		{
			string result = string.Empty;
			OsVersionInfo versionInfo = default(OsVersionInfo);
			versionInfo.StructSize = Marshal.SizeOf(typeof(OsVersionInfo));
			if (GetVersionEx(ref versionInfo))
			{
				// Returns the service-pack text from CsdVersion, or an empty string if the call
				// fails.
				result = versionInfo.CsdVersion;
			}
			return result;
		}
	}

	public static int BuildNumber => Environment.OSVersion.Version.Build;

	public static string VersionText => Environment.OSVersion.Version.ToString();

	public static Version Version => Environment.OSVersion.Version;

	public static int MajorVersion => Environment.OSVersion.Version.Major;

	public static int MinorVersion => Environment.OSVersion.Version.Minor;

	public static int RevisionNumber => Environment.OSVersion.Version.Revision;

	[DllImport("kernel32")]
	internal static extern bool GetProductInfo(int dwOSMajorVersion, int dwOSMinorVersion, int dwSpMajorVersion, int dwSpMinorVersion, out int pdwReturnedProductType);

	[DllImport("kernel32")]
	private static extern bool GetVersionEx(ref OsVersionInfo lpVersionInformation);

	private struct OsVersionInfo
	{
		public int StructSize;

		public int MajorVersion;

		public int MinorVersion;

		public int BuildNumber;

		public int PlatformId;

		/// <summary>
		/// Marshalled as an inline buffer of 128 characters.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string CsdVersion;

		public short ServicePackMajor;

		public short ServicePackMinor;

		public short SuiteMask;

		public byte ProductType;

		public byte Reserved;
	}
}
