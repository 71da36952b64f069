/*
 * Wraps a PDF array of choice options as an editable list of strings. Edits go straight into the
 * wrapped array, so the owning dictionary sees them at once. Entries may be plain strings, or
 * arrays whose first element is the displayed string. Changes raise ItemAdded for new text and
 * Cleared after every add, insert, removal or clear; FormFieldBase uses these to register text
 * with its font and to Reset the field.
 */
using System;
using System.Collections.Generic;

internal class OptionCollection
{
	private readonly PdfArray items;
	private ItemAddedHandler itemAdded;
	private ClearedHandler cleared;
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public string this[int index]
	{
		get
		{
			// Plain string entries return their text and array entries return the text of their
			// first element. Any other entry, or an array whose first element is not a string,
			// yields "".
			if (index < 0 || index >= this.Count)
			{
				throw new IndexOutOfRangeException();
			}
			PdfString text = this.items[index] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			PdfArray pair = this.items[index] as PdfArray;
			if (pair == null)
			{
				return "";
			}
			PdfString first = pair[0] as PdfString;
			return (first != null ? first.GetText() : null) ?? "";
		}
	}
	public int Count
	{
		get
		{
			return this.items.Count;
		}
	}
	internal OptionCollection(PdfArray array)
	{
		this.items = array;
	}
	public void Add(string value)
	{
		// Null is stored as "". ItemAdded fires before Cleared, so a listener on both registers
		// the text before it resets.
		if (value == null)
		{
			value = "";
		}
		this.items.Add(new PdfString(value));
		if (this.itemAdded != null)
		{
			this.itemAdded(this, new ItemEventArgs(value));
		}
		if (this.cleared != null)
		{
			this.cleared(this);
		}
	}
	public void Insert(int index, string value)
	{
		// The index may equal Count, which appends at the end.
		if (index < 0 || index > this.Count)
		{
			throw new IndexOutOfRangeException();
		}
		if (value == null)
		{
			value = "";
		}
		this.items.InsertAt(index, new PdfString(value));
		if (this.itemAdded != null)
		{
			this.itemAdded(this, new ItemEventArgs(value));
		}
		if (this.cleared != null)
		{
			this.cleared(this);
		}
	}
	public void RemoveAt(int index)
	{
		if (index < 0 || index >= this.Count)
		{
			throw new IndexOutOfRangeException();
		}
		this.items.RemoveAt(index);
		if (this.cleared != null)
		{
			this.cleared(this);
		}
	}
	public void Remove(string value)
	{
		// Removes only the first entry whose displayed text equals value under string ==. With no
		// match, nothing changes and no event is raised.
		for (int index = 0; index < this.items.Count; index++)
		{
			if (this[index] == value)
			{
				this.RemoveAt(index);
				return;
			}
		}
	}
	public void Clear()
	{
		this.items.Clear();
		if (this.cleared != null)
		{
			this.cleared(this);
		}
	}
	public string[] ToArray()
	{
		string[] result = new string[this.Count];
		for (int index = 0; index < this.Count; index++)
		{
			result[index] = this[index];
		}
		return result;
	}
	internal event ItemAddedHandler ItemAdded
	{
		add
		{
			// The handler is added without a lock: CompareExchange is retried until no other
			// thread changed the delegate between the read and the swap.
			ItemAddedHandler current = this.itemAdded;
			ItemAddedHandler expected;
			do
			{
				expected = current;
				ItemAddedHandler combined = (ItemAddedHandler)Delegate.Combine(expected, value);
				current = System.Threading.Interlocked.CompareExchange<ItemAddedHandler>(ref this.itemAdded, combined, expected);
			}
			while (current != expected);
		}
		remove
		{
			ItemAddedHandler current = this.itemAdded;
			ItemAddedHandler expected;
			do
			{
				expected = current;
				ItemAddedHandler reduced = (ItemAddedHandler)Delegate.Remove(expected, value);
				current = System.Threading.Interlocked.CompareExchange<ItemAddedHandler>(ref this.itemAdded, reduced, expected);
			}
			while (current != expected);
		}
	}
	internal event ClearedHandler Cleared
	{
		add
		{
			ClearedHandler current = this.cleared;
			ClearedHandler expected;
			do
			{
				expected = current;
				ClearedHandler combined = (ClearedHandler)Delegate.Combine(expected, value);
				current = System.Threading.Interlocked.CompareExchange<ClearedHandler>(ref this.cleared, combined, expected);
			}
			while (current != expected);
		}
		remove
		{
			ClearedHandler current = this.cleared;
			ClearedHandler expected;
			do
			{
				expected = current;
				ClearedHandler reduced = (ClearedHandler)Delegate.Remove(expected, value);
				current = System.Threading.Interlocked.CompareExchange<ClearedHandler>(ref this.cleared, reduced, expected);
			}
			while (current != expected);
		}
	}
}
