/*
 * Stores a PDF dictionary as an ordered list of key/value pairs, so output keeps insertion order
 * and lookups scan linearly. Set and AddIfMissing refuse null values. A PdfReference value is
 * swapped in place for its resolved object when read through the indexer or during Visit. Visit
 * numbers the dictionary by adding it to builder.Segments and storing that index in Depth, then
 * walks its values. Accept later uses the Depth of nested dictionaries and streams to write them
 * as references while context.ready is false.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

// ReSharper disable once CheckNamespace

internal class PdfDictionary2 : PdfObject
{
	public int Count
	{
		get
		{
			return this.entries.Count;
		}
	}

	public object Tag
	{
		get
		{
			return this.tag;
		}
		set
		{
			this.tag = value;
		}
	}

	/// <summary>
	/// Holds -1 until Visit runs, then this dictionary's index in builder.Segments; Visit uses -1
	/// to tell unvisited from visited.
	/// </summary>
	public int Depth
	{
		get
		{
			return this.objectIndex;
		}
		set
		{
			this.objectIndex = value;
		}
	}

	/// <summary>
	/// Replaces the value of the first entry with an equal key, keeping its position, or appends a
	/// new entry. A null value changes nothing, even when the key exists.
	/// </summary>
	public void Set(string key, PdfObject value)
	{
		if (value == null)
		{
			return;
		}
		int count = this.entries.Count;
		for (int i = 0; i < count; i++)
		{
			KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
			if (keyValuePair.Key == key)
			{
				this.entries[i] = new KeyValuePair<string, PdfObject>(keyValuePair.Key, value);
				return;
			}
		}
		this.entries.Add(new KeyValuePair<string, PdfObject>(key, value));
	}

	public void AddIfMissing(string key, PdfObject value)
	{
		if (value == null)
		{
			return;
		}
		int count = this.entries.Count;
		for (int i = 0; i < count; i++)
		{
			if (this.entries[i].Key == key)
			{
				return;
			}
		}
		this.entries.Add(new KeyValuePair<string, PdfObject>(key, value));
	}

	/// <summary>
	/// Merges without overwriting: keys already present keep their values.
	/// </summary>
	public void CopyFrom(PdfDictionary2 source)
	{
		List<KeyValuePair<string, PdfObject>> list = source.entries;
		int count = list.Count;
		for (int i = 0; i < count; i++)
		{
			KeyValuePair<string, PdfObject> keyValuePair = list[i];
			this.AddIfMissing(keyValuePair.Key, keyValuePair.Value);
		}
	}

	/// <summary>
	/// Set and AddIfMissing never add a key twice, so removing the first match removes the key.
	/// </summary>
	public void Remove(string key)
	{
		int count = this.entries.Count;
		for (int i = 0; i < count; i++)
		{
			KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
			if (keyValuePair.Key == key)
			{
				this.entries.RemoveAt(i);
				return;
			}
		}
	}

	[IndexerName("Item")]
	public PdfObject this[string key]
	{
		get
		{
			return this.GetValue(key);
		}
	}

	/// <summary>
	/// Returns the first entry whose value == value. When nothing matches, it sets key to "" and
	/// returns false.
	/// </summary>
	public bool TryGetKey(PdfObject value, out string key)
	{
		int count = this.entries.Count;
		for (int i = 0; i < count; i++)
		{
			KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
			if (keyValuePair.Value == value)
			{
				keyValuePair = this.entries[i];
				key = keyValuePair.Key;
				return true;
			}
		}
		key = "";
		return false;
	}

	public string[] GetKeys()
	{
		string[] array = new string[this.entries.Count];
		int i = 0;
		while (i < array.Length)
		{
			array[i] = this.entries[i].Key;
			i++;
		}
		return array;
	}

	public void Accept(WriteContext context)
	{
		Stream output = context.output;
		output.WriteByte(60);
		output.WriteByte(60);
		// Writes '<<', then for each entry the key via PdfName.WriteName, a space and the value,
		// with a newline between entries but none after the last, then '>>'. Nested dictionaries
		// and streams are written as their Depth followed by ' 0 R' while context.ready is false,
		// and inline once it is true.
		int count = this.entries.Count;
		int i = 0;
		while (i < count)
		{
			KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
			PdfName.WriteName(output, keyValuePair.Key);
			output.WriteByte(32);
			PdfObject item = keyValuePair.Value;
			if (item is PdfDictionary2 || item is PdfStream)
			{
				if (!context.ready)
				{
					DataFormatting.WriteDouble(item.Depth, output);
					output.WriteByte(32);
					output.WriteByte(48);
					output.WriteByte(32);
					output.WriteByte(82);
				}
				else
				{
					item.Accept(context);
				}
			}
			else
			{
				item.Accept(context);
			}
			if (i != count - 1)
			{
				output.WriteByte(10);
			}
			i++;
		}
		output.WriteByte(62);
		output.WriteByte(62);
	}

	public void Clear()
	{
		this.entries.Clear();
	}

	/// <summary>
	/// Makes a shallow copy that shares the value objects. Tag is not copied, and Depth starts at
	/// -1, so Visit numbers the clone separately.
	/// </summary>
	public PdfObject Clone()
	{
		PdfDictionary2 pdfDictionary = new PdfDictionary2();
		pdfDictionary.CopyFrom(this);
		return pdfDictionary;
	}

	public override string ToString()
	{
		return ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\x9B4E\x9FBE\uD9BA\uC49B\u55B8\uFAA1\u8FE5", 57379);
	}

	public void Visit(ResourceBuilder builder)
	{
		// A dictionary that already has a number returns here, which stops repeated visits and
		// loops between dictionaries that point at each other.
		if (this.Depth != -1)
		{
			return;
		}
		// Registers this dictionary before its children, so it gets a lower index than any
		// dictionary first reached through it; for example, with 3 segments already present it
		// gets Depth 3.
		Segment4 segment = new Segment4(0, 0);
		segment.Value = this;
		builder.Segments.Add(segment);
		this.Depth = builder.Segments.Count - 1;
		List<int> list = new List<int>();
		int count = this.entries.Count;
		for (int i = 0; i < count; i++)
		{
			KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
			if (keyValuePair.Value is PdfReference)
			{
				// A reference that resolves to null is left in place and visited as a reference.
				PdfObject resolved = (keyValuePair.Value as PdfReference).Resolve();
				if (resolved != null)
				{
					this.entries[i] = new KeyValuePair<string, PdfObject>(keyValuePair.Key, resolved);
				}
			}
			keyValuePair = this.entries[i];
			PdfObject value = keyValuePair.Value;
			if (value != null)
			{
				value.Visit(builder);
			}
			else
			{
				// Only GetValue can store a null value, by caching a null resolution. The indexes
				// of null entries are collected here and removed from last to first so the earlier
				// indexes stay valid; for example, nulls at 1 and 3 are removed as 3, then 1.
				list.Add(i);
			}
		}
		for (int j = list.Count - 1; j >= 0; j--)
		{
			this.entries.RemoveAt(list[j]);
		}
	}

	/// <summary>
	/// Searches linearly by key. A PdfReference value is resolved and stored in place, even when it
	/// resolves to null, so later reads return the stored result.
	/// </summary>
	private PdfObject GetValue(string key)
	{
		int count = this.entries.Count;
		for (int i = 0; i < count; i++)
		{
			if (this.entries[i].Key == key)
			{
				KeyValuePair<string, PdfObject> keyValuePair = this.entries[i];
				PdfObject value = keyValuePair.Value;
				if (value is PdfReference)
				{
					this.entries[i] = new KeyValuePair<string, PdfObject>(key, (value as PdfReference).Resolve());
				}
				return this.entries[i].Value;
			}
		}
		return null;
	}

	private readonly List<KeyValuePair<string, PdfObject>> entries = new List<KeyValuePair<string, PdfObject>>();

	/// <summary>
	/// Holds arbitrary caller data; no method of this class reads it.
	/// </summary>
	private object tag;

	private int objectIndex = -1;
}
