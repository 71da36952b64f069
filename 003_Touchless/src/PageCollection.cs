/*
 * Keeps a document's pages as a list of Page objects, mirrored by an array inside a page-tree
 * dictionary that also stores a count number. Add, Insert, Remove, RemoveAt, Clear and imports
 * update the list and that array together and then rewrite the count. Loading an existing
 * dictionary flattens a nested tree: CollectPages walks it depth first, carries four values down
 * from the root and intermediate nodes, and gathers each leaf into one flat array that replaces
 * the root's. Inserted pages are cloned for the owning document first, while imported pages are
 * appended as they are after their annotations are merged. FindPage relies on the list and the
 * array sharing indexes.
 */
using System.Collections.Generic;
using System.Collections;
using Bytescout.PDF;

/// <summary>
/// Represents the pages of a document.
/// </summary>
internal class PageCollection : IList<Page>
{
	#region Public Properties: this[index], Count, IsReadOnly

	/// <summary>
	/// Gets or sets the page at the specified index.
	/// </summary>
	/// <value>The page.</value>
	public Page this[int index]
	{
		get { return pages[index]; }
		set { pages[index] = value; }
	}

	/// <summary>
	/// Gets the number of pages in the collection.
	/// </summary>
	/// <value>The count.</value>
	public int Count { get { return pages.Count; } }

	/// <summary>
	/// Gets a value indicating whether the collection is read-only.
	/// </summary>
	/// <value><c>true</c> if the collection is read only; otherwise, <c>false</c>.</value>
	public bool IsReadOnly { get { return isReadOnly; } }
	#endregion

	/// <summary>
	/// Page-tree dictionary whose array entry holds the page dictionaries in the same order as
	/// pages; when loading, it is the root dictionary that was passed in.
	/// </summary>
	readonly PdfDictionary2 pagesDict;
	readonly PdfDocument3 document;
	readonly bool isReadOnly;
	readonly List<Page> pages = new List<Page>();
	/// <summary>
	/// Intermediate nodes on the current CollectPages recursion path, used to skip a node that
	/// reappears below itself; it is empty outside CollectPages.
	/// </summary>
	readonly List<PdfDictionary2> pageTreePath = new List<PdfDictionary2>();

	internal PdfDocument3 Document { get { return document; } }

	internal PageCollection(PdfDocument3 document)
	{
		// A fresh tree starts with a type name, a zero count and an empty array, so the first Add
		// finds an array to insert into.
		pagesDict = new PdfDictionary2();
		pagesDict.Set(StringTable.Get(278550), new PdfName(StringTable.Get(278547)));
		pagesDict.Set(StringTable.Get(278633), new PdfNumber(0d));
		pagesDict.Set(StringTable.Get(278631), new PdfArray());
		this.document = document;
	}

	internal PageCollection(PdfDictionary2 dict, PdfDocument3 document)
	{
		// pagesDict must be assigned before LoadPages runs, because LoadPages reads the array
		// through it.
		pagesDict = dict;
		this.document = document;
		LoadPages(dict);
	}

	#region Public Methods: Add(), Clear(), Contains(), IndexOf(), Insert(), RemovePage(), RemoveAt(), Remove()
	/// <summary>
	/// Adds the page into the end of the collection.
	/// </summary>
	/// <param name="page">The page.</param>
	public void Add(Page page)
	{
		// Appending is insertion at Count, the one index past the end that InsertPage accepts.
		InsertPage(Count, page);
	}

	/// <summary>
	/// Removes all pages.
	/// </summary>
	public void Clear()
	{
		pages.Clear();
		((PdfArray)pagesDict[StringTable.Get(278652)]).Clear();
		// Count is already 0 at this point, so the stored count becomes 0.
		pagesDict.Set(StringTable.Get(278649), new PdfNumber(Count));
	}

	public bool Contains(Page item)
	{
		return pages.Contains(item);
	}

	void ICollection<Page>.CopyTo(Page[] array, int arrayIndex)
	{
		pages.CopyTo(array, arrayIndex);
	}

	public int IndexOf(Page item)
	{
		return pages.IndexOf(item);
	}

	/// <summary>
	/// Inserts the page at the specified index.
	/// </summary>
	/// <param name="index">The index.</param>
	/// <param name="page">The page.</param>
	/// <exception cref="System.IndexOutOfRangeException"></exception>
	public void Insert(int index, Page page)
	{
		InsertPage(index, page);
	}

	public void RemovePage(int index)
	{
		RemoveAt(index);
	}

	/// <summary>
	/// Removes the page at the specified index.
	/// </summary>
	/// <param name="index">The index.</param>
	public void RemoveAt(int index)
	{
		// Valid indexes run from 0 to Count - 1; with 3 pages, index 3 throws before anything
		// changes.
		if (0 > index || index >= Count) throw new System.IndexOutOfRangeException();

		((PdfArray)pagesDict[StringTable.Get(278647)]).RemoveAt(index);
		pages.RemoveAt(index);

		// Count has already dropped by one, so the stored number matches the remaining pages.
		pagesDict.Set(StringTable.Get(278604), new PdfNumber(Count));
	}

	/// <summary>
	/// Removes a page from the document.
	/// </summary>
	/// <param name="item">The page.</param>
	/// <returns><c>true</c> if the page was removed; otherwise, <c>false</c>.</returns>
	public bool Remove(Page item)
	{
		// IndexOf matches through Equals and only the first match is removed; a result of -1
		// leaves the array, the list and the count untouched.
		int index = pages.IndexOf(item);
		if (-1 == index)
			return false;

		((PdfArray)pagesDict[StringTable.Get(278602)]).RemoveAt(index);
		pages.RemoveAt(index);

		pagesDict.Set(StringTable.Get(278599), new PdfNumber(Count));

		return true;
	}
	#endregion

	internal PdfDictionary2 GetDictionary()
	{
		return pagesDict;
	}

	internal Page FindPage(PdfDictionary2 dict)
	{
		// Scans the dictionary's array by reference identity; because the array and pages share
		// indexes, the position found also locates the Page.
		PdfArray kids = pagesDict[StringTable.Get(278621)] as PdfArray;
		int index = -1;
		for (int i = 0; i < kids.Count; i++)
		{
			if ((object)kids[i] == (object)dict)
			{
				index = i;
				break;
			}
		}
		// Returns null when the dictionary is not in the array.
		return (-1 == index) ? null : this[index];
	}

	internal Page FindPageByName(string name)
	{
		// Linear scan that returns the first page whose Id equals name under ordinal string
		// comparison, or null if none does.
		int index = 0;
		while (index < pages.Count)
		{
			if (pages[index].Id == name)
				return pages[index];
			++index;
		}
		return null;
	}

	void InsertPage(int index, Page page)
	{
		// Validation runs before anything is cloned or inserted, and index may equal Count: with 3
		// pages, 0 to 3 are accepted and 4 throws.
		if (page == null) throw new System.ArgumentNullException(StringTable.Get(278618));
		if (0 > index || index > Count) throw new System.IndexOutOfRangeException();

		// The object returned by CloneForDocument, not the argument, is what gets stored in both
		// the array and the list.
		Page pageNew = page.CloneForDocument(document);
		((PdfArray)pagesDict[StringTable.Get(278615)]).Insert(index, pageNew.GetPageDictionary());
		pages.Insert(index, pageNew);
		// Style is pointed back at this collection.
		pageNew.Style = this;

		pagesDict.Set(StringTable.Get(278956), new PdfNumber(Count));
	}

	internal void ImportPages(PdfDocument2 sourceDocument, PageCollection sourcePages, bool mergeFlag)
	{
		if (sourcePages == null) throw new System.ArgumentNullException(StringTable.Get(278954));

		// Annotations are merged before the loop moves any pages.
		AnnotationCollection.MergeCollections(this, sourcePages, sourceDocument.Structure, mergeFlag);

		for (int i = 0; i < sourcePages.Count; i++)
		{
			Page page = sourcePages[i];
			((PdfArray)pagesDict[StringTable.Get(278951)]).Insert(Count, page.GetPageDictionary());
			pages.Insert(Count, page);
			page.Style = this;

			// Rewritten on each pass, so after importing 2 pages into a collection of 3 the stored
			// count reads 5.
			pagesDict.Set(StringTable.Get(278972), new PdfNumber(Count));
		}
	}

	void LoadPages(PdfDictionary2 dict)
	{
		// Values found on the root are the starting inherited values for every leaf below it.
		PdfObject inherited1 = dict[StringTable.Get(278970)];
		PdfObject inherited2 = dict[StringTable.Get(278924)];
		PdfObject inherited3 = dict[StringTable.Get(278917)];
		PdfObject inherited4 = dict[StringTable.Get(278941)];

		// pagesDict and dict are the same object here, since the constructor assigns it before
		// calling this method.
		PdfArray kids = pagesDict[StringTable.Get(278932)] as PdfArray;
		PdfArray flatKids = new PdfArray();
		CollectPages(kids, flatKids, inherited1, inherited2, inherited3, inherited4);

		// After flattening, the root's own inherited entries are removed and its array is replaced
		// by the flat list of leaves.
		dict.Remove(StringTable.Get(278970));
		dict.Remove(StringTable.Get(278924));
		dict.Remove(StringTable.Get(278917));
		dict.Remove(StringTable.Get(278941));
		dict.Set(StringTable.Get(278932), flatKids);
	}

	void CollectPages(PdfArray kids, PdfArray result, PdfObject inherited1, PdfObject inherited2, PdfObject inherited3, PdfObject inherited4)
	{
		// A missing or non-array child entry ends this branch.
		if (kids == null)
			return;

		for (int i = 0; i < kids.Count; i++)
		{
			// Entries that are not dictionaries, or that lack a name-typed type entry, are
			// skipped.
			PdfDictionary2 node = kids[i] as PdfDictionary2;
			if (node == null)
				continue;

			PdfName type = node[StringTable.Get(278929)] as PdfName;
			if (type == null)
				continue;

			if (type.GetValue() == StringTable.Get(279022))
			{
				// Skipping a node already on the current path keeps a tree that contains itself
				// from recursing without end.
				if (IsOnPageTreePath(node))
					continue;

				// A node's own value replaces the inherited one before the recursion into its
				// children.
				PdfObject value = node[StringTable.Get(279012)];
				if (value != null)
					inherited1 = value;
				value = node[StringTable.Get(279038)];
				if (value != null)
					inherited2 = value;
				value = node[StringTable.Get(279031)];
				if (value != null)
					inherited3 = value;
				value = node[StringTable.Get(278991)];
				if (value != null)
					inherited4 = value;

				// Pushed before recursing and popped afterwards, so the path holds only the
				// ancestors of the nodes being visited.
				pageTreePath.Add(node);
				CollectPages(node[StringTable.Get(278982)] as PdfArray, result, inherited1, inherited2, inherited3, inherited4);
				pageTreePath.RemoveAt(pageTreePath.Count - 1);
			}
			else if (type.GetValue() == StringTable.Get(278979))
			{
				// Each leaf is appended to the flat array in visit order, the same order in which
				// pages.Add receives it.
				result.Add(node);
				// One entry is pointed at the root dictionary, because the flat tree has no
				// intermediate nodes left.
				node.Set(StringTable.Get(279000), GetDictionary());
				node.Add(StringTable.Get(279012), inherited1);
				node.Add(StringTable.Get(279038), inherited2);
				node.Add(StringTable.Get(279031), inherited3);
				node.Add(StringTable.Get(278991), inherited4);

				pages.Add(new Page(node, document));
			}
		}
	}

	private bool IsOnPageTreePath(PdfDictionary2 node)
	{
		// Compares by reference, not by dictionary contents.
		for (int i = 0; i < pageTreePath.Count; i++)
		{
			if ((object)pageTreePath[i] == (object)node)
				return true;
		}
		return false;
	}

	#region IEnumerable Members
	[System.Runtime.InteropServices.ComVisible(false)]
	public IEnumerator<Page> GetEnumerator()
	{
		// Enumerates the underlying list, so changing the collection during enumeration throws as
		// it does for List<T>.
		return pages.GetEnumerator();
	}
	#endregion

	#region IEnumerable Members

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}

	#endregion
}
