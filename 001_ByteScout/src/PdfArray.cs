/*
 * Holds an ordered list of PDF objects and writes it in PDF array syntax. References are resolved
 * lazily. The indexer and Visit both read through GetItem, which swaps a PdfReference in place for
 * what it resolves to, so later reads see the resolved object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

// ReSharper disable once CheckNamespace

internal class PdfArray : PdfObject
{
	[IndexerName("Item")]
	public PdfObject this[int index]
	{
		get
		{
			return this.GetItem(index);
		}
	}

	public int Count
	{
		get
		{
			return this.items.Count;
		}
	}

	/// <summary>
	/// Depth is fixed at -1 and writes to it are discarded, so an array never gets an object number
	/// and is always written inline.
	/// </summary>
	public int Depth
	{
		get
		{
			return -1;
		}
		set
		{
		}
	}

	public void Add(PdfObject item)
	{
		if (item == null)
		{
			return;
		}
		this.items.Add(item);
	}

	public void RemoveAt(int index)
	{
		// An out-of-range index is ignored instead of throwing.
		if (index < this.items.Count && index >= 0)
		{
			this.items.RemoveAt(index);
		}
	}

	/// <summary>
	/// A null item is dropped, but an index outside 0..Count makes List.Insert throw.
	/// </summary>
	public void InsertAt(int index, PdfObject item)
	{
		if (item == null)
		{
			return;
		}
		this.items.Insert(index, item);
	}

	public void Accept(WriteContext context)
	{
		Stream output = context.output;
		// Writes '[' and ']' with single spaces between items. While context.ready is false, a
		// nested dictionary or stream is written as 'n 0 R', where n is its Depth; for example,
		// Depth 7 gives '7 0 R'.
		output.WriteByte(91);
		for (int i = 0; i < this.items.Count; i++)
		{
			if (i != 0)
			{
				output.WriteByte(32);
			}
			PdfObject item = this.items[i];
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
		}
		output.WriteByte(93);
	}

	/// <summary>
	/// Makes a shallow copy: the new list shares the same item objects, including any unresolved
	/// references.
	/// </summary>
	public PdfObject Clone()
	{
		PdfArray pdfArray = new PdfArray();
		pdfArray.items.AddRange(this.items);
		return pdfArray;
	}

	public override string ToString()
	{
		string text = "";
		text += ResourceStrings.DecodeString("", 59461);
		for (int i = 0; i < this.items.Count; i++)
		{
			if (i != 0)
			{
				text += ResourceStrings.DecodeString("", 57574);
			}
			text += this.items[i].ToString();
		}
		text += ResourceStrings.DecodeString("", 59036);
		return text;
	}

	public void Visit(ResourceBuilder builder)
	{
		for (int i = 0; i < this.Count; i++)
		{
			this.GetItem(i).Visit(builder);
		}
	}

	public void Clear()
	{
		this.items.Clear();
	}

	internal int IndexOf(PdfObject item)
	{
		return this.items.IndexOf(item);
	}

	private PdfObject GetItem(int index)
	{
		if (index >= this.items.Count || index < 0)
		{
			return null;
		}
		PdfObject item = this.items[index];
		if (item is PdfReference)
		{
			item = (item as PdfReference).Resolve();
			this.items.RemoveAt(index);
			this.items.Insert(index, item);
		}
		return item;
	}

	private readonly List<PdfObject> items = new List<PdfObject>();
}
