/*
 * Holds the items read from an item-list element together with two unsigned sizes that default to
 * 1. It also writes an ArrayValueRecord out in the same element shape, one item per value in array
 * order.
 */
using System;
using System.Collections;
using System.Xml;

internal class ItemList
{
	private ArrayList _arrayList = new ArrayList();
	private uint _start = 1;
	private uint _span = 1;

	public ItemList(XmlReader reader)
	{
		if (reader != null)
		{
			ReadItems(reader);
		}
	}

	public uint Start
	{
		get
		{
			return _start;
		}
	}

	public uint Span
	{
		get
		{
			return _span;
		}
	}

	/// <summary>
	/// Gets an item by index number
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public Item this[int index]
	{
		get
		{
			return (Item)_arrayList[index];
		}
	}

	/// <summary>
	/// Number of items in that list
	/// </summary>
	public int Count
	{
		get
		{
			return _arrayList.Count;
		}
	}

	private void ReadItems(XmlReader reader)
	{
		string countString = reader.GetAttribute(ResourceStrings.DecodeString("", 61795));
		if (countString != null && countString.Length > 0)
		{
			// uint.Parse throws on negative or non-numeric text, and an absent or empty attribute
			// keeps the default of 1.
			_start = uint.Parse(countString);
		}
		string spanString = reader.GetAttribute(ResourceStrings.DecodeString("", 57534));

		if (spanString != null && spanString.Length > 0)
		{
			_span = uint.Parse(spanString);
		}
		if (!reader.IsEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 61591))
				{
					_arrayList.Add(new Item(reader));
				}
			}
		}
	}

	public static void WriteItems(XmlWriter writer, ArrayValueRecord data)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 61497));
		// The record's counts are one less than the sizes written: a RowCount of 2 writes 3. A
		// RowCount of 0 gives 1, which is left out and so matches the default of 1 that ReadItems
		// assumes.
		uint rowCount = (uint)(data.RowCount + 1);
		if (rowCount != 1)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 63125), rowCount.ToString());
		}
		uint columnCount = (uint)(data.ColumnCount + 1);
		if (columnCount != 1)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 63173), columnCount.ToString());
		}

		// A record with no values writes an empty list element that carries only its size
		// attributes.
		if (data.Values != null)
		{
			for (int i = 0; i < data.Values.Length; i++)
			{
				Item.WriteItem(writer, data.Values[i]);
			}
		}
		writer.WriteEndElement();
	}
}
