using System.Collections.Generic;
using System.Collections;

/// <summary>
/// A set of PageLabel objects.
/// </summary>
internal class PageLabelCollection : IEnumerable<PageLabel>
{
	/// <summary>
	/// Number tree keyed by page index; it must stay in step with pageLabels, and every mutator
	/// updates both.
	/// </summary>
	readonly NumberTree pnt;

	readonly List<PageLabel> pageLabels = new List<PageLabel>();

	#region Public Properties: Count
	/// <summary>
	/// Gets the number of labels in the collection.
	/// </summary>
	/// <value>The number of labels.</value>
	public int Count
	{
		get { return this.pageLabels.Count; }
	}
	#endregion

	internal PageLabelCollection()
	{
		pnt = new NumberTree(new PdfDictionary2());
	}

	internal PageLabelCollection(PdfDictionary2 dict)
	{
		pnt = new NumberTree(dict);
		BuildLabels();
	}

	#region Public Methods: this[index], Add(), InsertLabel(), RemoveLabel(), ClearLabels()

	/// <summary>
	/// Gets the page label at the specified index.
	/// </summary>
	/// <value>The page label.</value>
	public PageLabel this[int index] { get { return pageLabels[index]; } }

	/// <summary>
	/// Adds the specified page label.
	/// </summary>
	/// <param name="pageLabel">A page label.</param>
	public void Add(PageLabel pageLabel)
	{
		InsertInternal(Count, pageLabel);
	}

	/// <summary>
	/// Inserts the label at the specified position.
	/// </summary>
	/// <param name="index">Insert position for label.</param>
	/// <param name="pageLabel">A page label.</param>
	/// <exception cref="System.IndexOutOfRangeException"></exception>
	public void InsertLabel(int index, PageLabel pageLabel)
	{
		if (0 > index || index > Count)
			throw new System.IndexOutOfRangeException();

		InsertInternal(index, pageLabel);
	}

	/// <summary>
	/// Remove the label at the specified position.
	/// </summary>
	/// <param name="index">The index of the label that should be removed.</param>
	/// <exception cref="System.IndexOutOfRangeException"></exception>
	public void RemoveLabel(int index)
	{
		if (0 > index || index >= Count)
			throw new System.IndexOutOfRangeException();

		// Removing the last label clears the whole tree instead of removing a single entry.
		if (Count == 1)
		{
			ClearLabels();
			return;
		}

		// The tree entry is found by page index, not by list position.
		pnt.RemoveEntry(new PdfNumber(pageLabels[index].PageIndex));
		pageLabels.RemoveAt(index);
	}

	/// <summary>
	/// Clears all labels.
	/// </summary>
	public void ClearLabels()
	{
		pnt.Clear();
		pageLabels.Clear();
	}
	#endregion

	internal PdfDictionary2 GetTreeDictionary()
	{
		return pnt.GetNodes();
	}

	/// <summary>
	/// Updates the labels after pages were removed.
	/// </summary>
	/// <param name="deletedPageIndex">Index of the first deleted page.</param>
	internal void RemovePages(int deletedPageIndex)
	{
		if (0 == pageLabels.Count)
			return;

		// Remembers a copy of the first label so that it can be re-added at page 0 if that label
		// gets deleted.
		PageLabel first = null;
		bool labelAlreadyExists = false;
		for (int i = 0; i < Count; i++)
		{
			if (null == first)
				first = pageLabels[i].Clone();
			if (deletedPageIndex <= pageLabels[i].PageIndex)
			{
				RemoveLabel(i);
				// Step back because RemoveLabel shifted the next label into slot i.
				--i;
			}
			else if (pageLabels[i].PageIndex == 0)
			{
				labelAlreadyExists = true;
			}
		}

		// Guarantees a label starting at page 0 remains. Example: labels at 0 and 5 with
		// deletedPageIndex 0 remove both, and a copy of the first is re-added at 0.
		if (!labelAlreadyExists)
		{
			first.PageIndex = 0;
			Add(first);
		}
	}

	void BuildLabels()
	{
		pnt.ReadEntries(pageLabels);
	}

	void InsertInternal(int index, PageLabel pageLabel)
	{
		if (null == pageLabel)
			throw new System.ArgumentNullException(StringTable.Get(278556));

		if (0 > index || index > Count)
			throw new System.IndexOutOfRangeException();

		// Stores a copy, so changes the caller makes to its label afterwards do not reach the
		// tree.
		PageLabel labelClone = pageLabel.Clone();
		pnt.AddEntry(new PdfNumber(labelClone.PageIndex), labelClone.GetDictionary());
		pageLabels.Insert(index, labelClone);
	}

	#region IEnumerable Members
	[System.Runtime.InteropServices.ComVisible(false)]
	public IEnumerator<PageLabel> GetEnumerator()
	{
		return pageLabels.GetEnumerator();
	}
	#endregion

	#region IEnumerable Members

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}

	#endregion
}
