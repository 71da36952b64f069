using System.Collections;

/// <summary>
/// Maps string keys to RecordHeader values in a Hashtable.
/// </summary>
internal class RecordHeadersByName
{
	private Hashtable headers;

	public RecordHeadersByName()
	{
		headers = new Hashtable();
	}

	public RecordHeadersByName(RecordHeadersByName other)
	{
		// Copies the entries into a new table, so the two instances can change independently while
		// sharing the header objects.
		headers = new Hashtable(other.headers);
	}

	public RecordHeader this[string key]
	{
		get
		{
			// Returns null when the key is absent.
			return (RecordHeader)headers[key];
		}
	}

	public void Add(string key, RecordHeader value)
	{
		headers.Add(key, value);
	}

	public bool ContainsKey(string key)
	{
		return headers.ContainsKey(key);
	}
}
