/*
 * Keeps page labels in a list mirrored by a LabelTree. Each add or insert clones the label, writes
 * the clone's dictionary into the tree under its page index and stores the clone in the list.
 * Removals drop the label from both the tree and the list. List positions follow the caller's
 * indexes, while the tree orders entries by page index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal class PageLabelCollection : IEnumerable<PageLabel>, IEnumerable
{
	private readonly LabelTree tree;

	public int Count
	{
		get
		{
			return labels.Count;
		}
	}

	private readonly List<PageLabel> labels = new List<PageLabel>();

	[IndexerName("Item")]
	public PageLabel this[int index]
	{
		get
		{
			return labels[index];
		}
	}

	internal PageLabelCollection()
	{
		tree = new LabelTree(new PdfDictionary2());
	}

	internal PageLabelCollection(PdfDictionary2 trailer)
	{
		tree = new LabelTree(trailer);
		Load();
	}

	public void Add(PageLabel pageLabel)
	{
		InsertInternal(Count, pageLabel);
	}

	public void Insert(int index, PageLabel pageLabel)
	{
		if (index < 0 || index > Count)
		{
			throw new IndexOutOfRangeException();
		}
		InsertInternal(index, pageLabel);
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= Count)
		{
			throw new IndexOutOfRangeException();
		}
		// Removing the only remaining label clears the whole tree instead of removing one key.
		if (Count == 1)
		{
			Clear();
			return;
		}
		tree.Remove(new PdfNumber(labels[index].PageIndex));
		labels.RemoveAt(index);
	}

	public void Clear()
	{
		tree.ClearAll();
		labels.Clear();
	}

	internal PdfDictionary2 GetTree()
	{
		return tree.GetPropertyBag();
	}

	/// <summary>
	/// Removes every label that starts at or after pageIndex. If no remaining label starts at page
	/// 0, it then adds a copy of the first label in list order, moved to page 0. Example: labels at
	/// 0 and 5 with pageIndex 3 leave only the label at 0. Labels at 2 and 5 with pageIndex 3 keep
	/// the label at 2 and add a clone of it at 0.
	/// </summary>
	internal void RemoveAndRenumber(int pageIndex)
	{
		if (labels.Count == 0)
		{
			return;
		}
		PageLabel first = null;
		bool hasFirstPage = false;
		for (int i = 0; i < Count; i++)
		{
			if (first == null)
			{
				first = labels[i].Clone();
			}
			if (pageIndex <= labels[i].PageIndex)
			{
				RemoveAt(i);
				// Steps back so the label that shifted into slot i is examined on the next pass.
				i--;
			}
			else if (labels[i].PageIndex == 0)
			{
				hasFirstPage = true;
			}
		}
		if (!hasFirstPage)
		{
			first.PageIndex = 0;
			Add(first);
		}
	}

	private void InsertInternal(int index, PageLabel pageLabel)
	{
		if (pageLabel == null)
		{
			throw new ArgumentNullException(ResourceStrings.DecodeString("", 58791));
		}
		if (index < 0 || index > Count)
		{
			throw new IndexOutOfRangeException();
		}
		// Cloning keeps later edits to the caller's label out of both the list and the tree.
		PageLabel copy = pageLabel.Clone();
		tree.Insert(new PdfNumber(copy.PageIndex), copy.GetDictionary());
		labels.Insert(index, copy);
	}

	private void Load()
	{
		tree.LoadLabels(labels);
	}

	[ComVisible(false)]
	public IEnumerator<PageLabel> GetEnumerator()
	{
		return labels.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
