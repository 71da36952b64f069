using System;
using System.Runtime.InteropServices;

/// <summary>
///  Windows version and packaging information
/// </summary>
internal static class WindowsVersionInfo
{
	#region Public Methods

	/// <summary>
	/// Is OS a server or a domain controller?
	/// </summary>
	public static bool IsServer
	{
		get
		{
			OsVersionInfo osVersionInfo = new OsVersionInfo { OSVersionInfoSize = Marshal.SizeOf( typeof( OsVersionInfo ) ) };
			if( GetVersionEx( ref osVersionInfo ) )
			{
				if( osVersionInfo.ProductType == VER_NT_SERVER )
				{
					return true;
				}
				else
				{
					return osVersionInfo.ProductType == VER_NT_DOMAIN_CONTROLLER;
				}
			}
			else
			{
				return true;
			}
		}
	}

	/// <summary>
	/// Gets the installed service pack description
	/// </summary>
	public static string ServicePack
	{
		get
		{
			string upname = string.Empty;
			OsVersionInfo osVersionInfo = new OsVersionInfo { OSVersionInfoSize = Marshal.SizeOf( typeof( OsVersionInfo ) ) };
			if( GetVersionEx( ref osVersionInfo ) )
			{
				upname = osVersionInfo.szCSDVersion;
			}

			return upname;
		}
	}

	/// <summary>
	/// Gets Windows version as string
	/// </summary>
	public static string OsVersionString
	{
		get
		{
			return Environment.OSVersion.Version.ToString();
		}
	}

	public static Version OsVersion
	{
		get
		{
			return Environment.OSVersion.Version;
		}
	}

	/// <summary>
	/// Returns Windows major version
	/// </summary>
	public static int OsMajorVersion
	{
		get
		{
			return Environment.OSVersion.Version.Major;
		}
	}

	/// <summary>
	/// Returns Windows minor version
	/// </summary>
	public static int OsMinorVersion
	{
		get
		{
			return Environment.OSVersion.Version.Minor;
		}
	}

	/// <summary>
	/// Gets Windows Build number
	/// </summary>
	public static int OsBuild
	{
		get
		{
			return Environment.OSVersion.Version.Build;
		}
	}

	/// <summary>
	/// Gets Windows Revision Number
	/// </summary>
	public static int OsRevision
	{
		get
		{
			return Environment.OSVersion.Version.Revision;
		}
	}

	#endregion

	const int VER_NT_DOMAIN_CONTROLLER = 2;
	const int VER_NT_SERVER = 3;

	private struct OsVersionInfo
	{
		public int OSVersionInfoSize;
		public int MajorVersion;
		public int MinorVersion;
		public int BuildNumber;
		public int PlatformId;
		[MarshalAsAttribute( UnmanagedType.ByValTStr, SizeConst = 128 )]
		public string szCSDVersion;
		public short ServicePackMajor;
		public short ServicePackMinor;
		public short SuiteMask;
		public byte ProductType;
		public byte Reserved;
	}

	#region DllImports

	[DllImport( "kernel32", EntryPoint = "GetVersionEx" )]
	private static extern bool GetVersionEx( ref OsVersionInfo osVersionInfo );

	[DllImport( "kernel32", EntryPoint = "GetProductInfo" )]
	internal static extern bool GetProductInfo( int dwOSMajorVersion, int dwOSMinorVersion, int dwSpMajorVersion, int dwSpMinorVersion, out int pdwReturnedProductType );

	#endregion
}
