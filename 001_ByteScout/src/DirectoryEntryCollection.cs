/*
 * A typed ArrayList of DirectoryEntry items with indexed reads, appends and lookup by name.
 */
using System.Collections;

internal class DirectoryEntryCollection
{
	private ArrayList entries = new ArrayList();

	public DirectoryEntry this[int index]
	{
		get
		{
			return (DirectoryEntry)entries[index];
		}
	}

	public int Count
	{
		get
		{
			return entries.Count;
		}
	}

	public void Add(DirectoryEntry item)
	{
		entries.Add(item);
	}

	public int IndexOfName(string name)
	{
		// Scans in order and returns the first entry whose Name matches exactly, or -1 when none
		// does.
		for (int i = 0; i < entries.Count; i++)
		{
			if (this[i].Name == name)
			{
				return i;
			}
		}
		return -1;
	}
}
