/// <summary>
/// Mirrors native LoadLibrary, FreeLibrary and GetProcAddress through IntPtr handles; MapPath turns
/// a library name into a file name.
/// </summary>
internal interface INativeLibrary
{
	System.IntPtr LoadLibrary(string fileName);

	bool FreeLibrary(System.IntPtr libraryHandle);

	System.IntPtr GetProcAddress(System.IntPtr libraryHandle, string functionName);

	string MapPath(string libraryName);
}
