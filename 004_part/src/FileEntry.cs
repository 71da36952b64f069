using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One item of the file tree: the computer (the root, whose folders are the drives), a folder or
/// a file. Its ID list (AbsolutePIDL) is the full path, which NativeMethods compares.
/// </summary>
internal sealed class FileEntry
{
	private readonly string path;
	private object loadedItemHandle;

	/// <summary>
	/// The root entry: the computer, whose folders are the drives.
	/// </summary>
	public FileEntry()
	{
		path = string.Empty;
		AbsolutePIDL = NativeMethods.GetIdList(path);
	}

	public FileEntry(string fullPath)
	{
		path = fullPath ?? string.Empty;
		AbsolutePIDL = NativeMethods.GetIdList(path);
	}

	public IntPtr AbsolutePIDL { get; private set; }

	public string CurrentPath
	{
		get { return path; }
	}

	public string FullPath
	{
		get { return path; }
	}

	public bool IsDirectory
	{
		get { return path.Length == 0 || Directory.Exists(path); }
	}

	public string DisplayName
	{
		get
		{
			if (path.Length == 0)
				return "Computer";
			string name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
			return string.IsNullOrEmpty(name) ? path : name;
		}
	}

	/// <summary>
	/// Index of the item's icon: 0 for the computer and folders, 1 for files.
	/// </summary>
	public int ImageIndex
	{
		get { return IsDirectory ? 0 : 1; }
	}

	/// <summary>
	/// True when the folder holds any item the tree shows.
	/// </summary>
	public bool HasSubFolders
	{
		get
		{
			if (path.Length == 0)
				return true;
			if (!IsDirectory)
				return false;
			try
			{
				foreach (string entry in Directory.EnumerateFileSystemEntries(path))
				{
					if (!IsHidden(entry))
						return true;
				}
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (IOException)
			{
			}
			return false;
		}
	}

	/// <summary>
	/// Identifies this item's listing; equal to LoadedItemHandle once GetFolders has listed it.
	/// </summary>
	public object ItemHandle
	{
		get { return path; }
	}

	public object LoadedItemHandle
	{
		get { return loadedItemHandle; }
	}

	/// <summary>
	/// The items of this folder that the tree shows: folders first, then files, hidden items
	/// left out; for the computer, the drives that are ready.
	/// </summary>
	public List<FileEntry> GetFolders()
	{
		List<FileEntry> entries = new List<FileEntry>();
		if (path.Length == 0)
		{
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				if (drive.IsReady)
					entries.Add(new FileEntry(drive.RootDirectory.FullName));
			}
		}
		else if (IsDirectory)
		{
			try
			{
				foreach (string folder in Directory.GetDirectories(path))
				{
					if (!IsHidden(folder))
						entries.Add(new FileEntry(folder));
				}
				foreach (string file in Directory.GetFiles(path))
				{
					if (!IsHidden(file))
						entries.Add(new FileEntry(file));
				}
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (IOException)
			{
			}
		}
		loadedItemHandle = path;
		return entries;
	}

	/// <summary>
	/// The hidden items of this folder whose names are listed: GetFolders leaves them out, the
	/// tree shows them after the others.
	/// </summary>
	public List<FileEntry> GetFolders(ArrayList names)
	{
		List<FileEntry> entries = new List<FileEntry>();
		if (path.Length == 0 || !IsDirectory)
			return entries;
		try
		{
			foreach (string entry in Directory.GetFileSystemEntries(path))
			{
				if (IsHidden(entry) && names.Contains(Path.GetFileName(entry)))
					entries.Add(new FileEntry(entry));
			}
		}
		catch (UnauthorizedAccessException)
		{
		}
		catch (IOException)
		{
		}
		return entries;
	}

	private static bool IsHidden(string entry)
	{
		try
		{
			return (File.GetAttributes(entry) & (FileAttributes.Hidden | FileAttributes.System)) != 0
				|| Path.GetFileName(entry).StartsWith(".", StringComparison.Ordinal);
		}
		catch (IOException)
		{
			return true;
		}
		catch (UnauthorizedAccessException)
		{
			return true;
		}
	}
}
