/*
 * Maps string keys to CellPositionRecord values in a Hashtable.
 */
using System.Collections;

internal class CellPositionRecordsByName
{
	private Hashtable records;

	public CellPositionRecordsByName()
	{
		records = new Hashtable();
	}

	public CellPositionRecordsByName(CellPositionRecordsByName other)
	{
		// Copies the entries into a new table, so later adds to either instance do not affect the
		// other, but the record objects are shared.
		records = new Hashtable(other.records);
	}

	public CellPositionRecord this[string key]
	{
		get
		{
			// Returns null when the key is absent.
			return (CellPositionRecord)records[key];
		}
	}

	public void Add(string key, CellPositionRecord value)
	{
		// Hashtable.Add throws when the key is already present.
		records.Add(key, value);
	}

	public bool ContainsKey(string key)
	{
		return records.ContainsKey(key);
	}
}
