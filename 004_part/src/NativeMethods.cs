// Replacement for the Windows shell calls of the file tree (shell32 is not there under Mono): item ID lists are full paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The item ID lists of the file tree. An ID list here is the item's full path, kept in
/// unmanaged memory for the life of the program (one per path); the computer's is the empty path.
/// The functions answer as the shell's do for these lists.
/// </summary>
internal static class NativeMethods
{
	/// <summary>
	/// Special folders SHGetSpecialFolderLocation knows.
	/// </summary>
	public enum IconFlags
	{
		Desktop = 0x0000,
		Drives = 0x0011
	}

	private static readonly Dictionary<string, IntPtr> idLists = new Dictionary<string, IntPtr>(StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// The ID list of a full path (the empty path is the computer).
	/// </summary>
	public static IntPtr GetIdList(string path)
	{
		string key = Normalize(path);
		lock (idLists)
		{
			IntPtr list;
			if (!idLists.TryGetValue(key, out list))
			{
				list = Marshal.StringToHGlobalUni(key);
				idLists.Add(key, list);
			}
			return list;
		}
	}

	/// <summary>
	/// Gives the ID list of a special folder: the desktop is the computer, the drives' folder
	/// is the file system's root (one of the computer's folders, holding every drive).
	/// Returns 0 (S_OK), or 1 for a folder it does not know.
	/// </summary>
	public static int SHGetSpecialFolderLocation(IntPtr owner, IconFlags folder, ref IntPtr idList)
	{
		switch (folder)
		{
			case IconFlags.Drives:
				idList = GetIdList(Path.DirectorySeparatorChar.ToString());
				return 0;
			case IconFlags.Desktop:
				idList = GetIdList(string.Empty);
				return 0;
			default:
				idList = IntPtr.Zero;
				return 1;
		}
	}

	/// <summary>
	/// 1 when both ID lists name the same item, else 0.
	/// </summary>
	public static int ILIsEqual(IntPtr first, IntPtr second)
	{
		return string.Equals(ToPath(first), ToPath(second), StringComparison.OrdinalIgnoreCase) ? 1 : 0;
	}

	/// <summary>
	/// 1 when parent contains child (immediate only: only its own items), else 0.
	/// </summary>
	public static int ILIsParent(IntPtr parent, IntPtr child, int immediate)
	{
		string parentPath = ToPath(parent);
		string childPath = ToPath(child);
		if (parentPath == null || childPath == null || childPath.Length == 0)
			return 0;
		if (immediate != 0)
		{
			string directory = Path.GetDirectoryName(childPath);
			if (directory == null)
				return parentPath.Length == 0 ? 1 : 0;
			return string.Equals(Normalize(directory), parentPath, StringComparison.OrdinalIgnoreCase) ? 1 : 0;
		}
		if (parentPath.Length == 0)
			return 1;
		string prefix = parentPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
			? parentPath : parentPath + Path.DirectorySeparatorChar;
		return childPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && childPath.Length > prefix.Length ? 1 : 0;
	}

	private static string ToPath(IntPtr idList)
	{
		return idList == IntPtr.Zero ? null : Marshal.PtrToStringUni(idList);
	}

	private static string Normalize(string path)
	{
		if (string.IsNullOrEmpty(path))
			return string.Empty;
		string full = Path.GetFullPath(path);
		string root = Path.GetPathRoot(full);
		if (full.Length > root.Length)
			full = full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		return full;
	}
}
