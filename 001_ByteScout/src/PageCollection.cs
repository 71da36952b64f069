/*
 * Keeps a list of Annotation objects in step with a dictionary's child array, so each insert,
 * removal or clear edits both at the same index and then writes the new count back into the
 * dictionary. When built from an existing dictionary, it walks the nested tree of child arrays,
 * collects the leaf dictionaries into one flat array and wraps each one as an Annotation. Along
 * the way it pushes four inherited values down into leaves that lack them. The dictionary is then
 * rewritten to hold that flat array directly, and FindPage relies on the two sequences keeping the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.Collections;

internal class PageCollection : IList<Annotation>
{
    /// <summary>
    /// The dictionary whose child array mirrors _list; GetProperties returns it.
    /// </summary>
    private readonly PdfDictionary2 pageCollection;
    private readonly Context _document;
    private readonly bool _isReadOnly;

    #region IList<Annotation> Members

    public Annotation this[int index]
    {
        get { return _list[index]; }
        set { _list[index] = value; }
    }
    #endregion

    #region ICollection<Annotation> Members

    public int Count
    {
        get { return _list.Count; }
    }

    public bool IsReadOnly
    {
        get { return _isReadOnly; }
    }

    internal Context Document
    {
        get { return _document; }
    }
    #endregion

    private readonly List<Annotation> _list = new List<Annotation>();

    /// <summary>
    /// A stack of the inner dictionaries currently being descended during the tree walk, used to
    /// stop a dictionary that lists one of its ancestors from being visited again.
    /// </summary>
    private readonly List<PdfDictionary2> _pageTreePath = new List<PdfDictionary2>();

    /// <summary>
    /// Starts an empty tree dictionary with a type name, a count of 0 and an empty child array.
    /// </summary>
    internal PageCollection(Context document)
    {
        pageCollection = new PdfDictionary2();
        pageCollection.Set(ResourceStrings.DecodeString("", 58738), new PdfName(ResourceStrings.DecodeString("", 58263)));
        pageCollection.Set(ResourceStrings.DecodeString("", 63000), new PdfNumber(0d));
        pageCollection.Set(ResourceStrings.DecodeString("", 57650), new PdfArray());

        _document = document;
    }

    /// <summary>
    /// pageCollection must be set before ExtractPagesFromDom runs, because the walk reads the child
    /// array from that field rather than from its parameter.
    /// </summary>
    internal PageCollection(PdfDictionary2 pagesTag, Context document)
    {
        pageCollection = pagesTag;
        _document = document;

        ExtractPagesFromDom(pagesTag);
    }

    #region IList<Annotation> Members

    public void Add(Annotation page)
    {
        // Appending is an insert at index Count, so it also goes through the Duplicate step.
        Insert(Count, page);
    }

    public void Clear()
    {
        // Both the list and the child array are emptied before the count is written, so the count
        // is then 0.
        _list.Clear();
        ((PdfArray)pageCollection[ResourceStrings.DecodeString("", 58643)]).Clear();
        pageCollection.Set(ResourceStrings.DecodeString("", 57701), new PdfNumber(Count));
    }

    public bool Contains(Annotation item)
    {
        return _list.Contains(item);
    }

    void ICollection<Annotation>.CopyTo(Annotation[] array, int arrayIndex)
    {
        _list.CopyTo(array, arrayIndex);
    }

    public int IndexOf(Annotation item)
    {
        return _list.IndexOf(item);
    }

    public void Insert(int index, Annotation page)
    {
        if (page == null)
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 60119));

        // An index equal to Count is allowed and appends; anything outside 0..Count throws.
        if (index > Count || index < 0)
            throw new IndexOutOfRangeException();

        // Stores what Duplicate returns rather than the argument, and puts that object's
        // dictionary into the child array at the same index it takes in the list.
        Annotation newPage = page.Duplicate(_document);
        ((PdfArray)pageCollection[ResourceStrings.DecodeString("", 63684)]).InsertAt(index, newPage.GetProperties());
        _list.Insert(index, newPage);

        // Links the stored page back to this collection through StrokeStyle.
        newPage.StrokeStyle = this;

        // The count is written after both inserts, so it matches the list's new size.
        pageCollection.Set(ResourceStrings.DecodeString("", 62758), new PdfNumber(Count));
    }

    public void DeleteAt(int index)
    {
        // Behaves the same as RemoveAt.
        RemoveAt(index);
    }

    public void RemoveAt(int index)
    {
        // Unlike Insert, an index equal to Count is rejected here.
        if (index >= _list.Count || index < 0)
            throw new IndexOutOfRangeException();

        ((PdfArray)pageCollection[ResourceStrings.DecodeString("", 59166)]).RemoveAt(index);
        _list.RemoveAt(index);

        pageCollection.Set(ResourceStrings.DecodeString("", 62498), new PdfNumber(Count));
    }

    public bool Remove(Annotation item)
    {
        // Only the first match is removed, and the method returns false without touching the
        // dictionary when the page is absent.
        int index = _list.IndexOf(item);

        if (index == -1)
            return false;

        ((PdfArray)pageCollection[ResourceStrings.DecodeString("", 62768)]).RemoveAt(index);
        _list.RemoveAt(index);

        pageCollection.Set(ResourceStrings.DecodeString("", 59749), new PdfNumber(Count));
        return true;
    }
    #endregion

    internal PdfDictionary2 GetProperties()
    {
        return pageCollection;
    }

    #region IEnumerable<Annotation> Members

    [System.Runtime.InteropServices.ComVisible(false)]
    public IEnumerator<Annotation> GetEnumerator()
    {
        return _list.GetEnumerator();
    }
    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    internal Annotation FindPage(PdfDictionary2 pageTag)
    {
        // Finds pageTag by reference in the child array and returns the list entry at the same
        // position, or null if it is not there.
        PdfArray children = pageCollection[ResourceStrings.DecodeString("", 61752)] as PdfArray;

        int x = -1;

        for (int i = 0; i < children.Count; i++)
        {
            if (children[i] == pageTag)
            {
                x = i;
                break;
            }
        }

        if (x == -1)
        {
            return null;
        }

        return this[x];
    }

    internal Annotation FindPageByName(string id)
    {
        int i = 0;

        // A linear search by InstanceId using string equality; the first match wins, and null is
        // returned when none matches.
        while (i < _list.Count)
        {
            if (_list[i].InstanceId == id)
                return _list[i];

            i++;
        }

        return null;
    }

    internal void AppendPagesFrom(PdfDocument2 source, PageCollection pages, bool option)
    {
        if (pages == null)
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 60243));

        // MergeCollections runs before any page is moved, using the source document's FormStore
        // and the option flag.
        AnnotationCollection.MergeCollections(this, pages, source.FormStore, option);

        for (int i = 0; i < pages.Count; i++)
        {
            // Pages are appended as the same objects, without the Duplicate step that Insert uses.
            Annotation page = pages[i];

            ((PdfArray)pageCollection[ResourceStrings.DecodeString("", 61880)]).InsertAt(Count, page.GetProperties());
            _list.Insert(Count, page);

            page.StrokeStyle = this;

            // The count is rewritten after each page, so it matches the list even if a later
            // iteration throws.
            pageCollection.Set(ResourceStrings.DecodeString("", 59024), new PdfNumber(Count));
        }
    }

    /// <summary>
    /// Walks one child array depth first. An inner node's own four values replace the inherited
    /// ones for its subtree. A leaf is added to the flat array, pointed at this collection's
    /// dictionary, given any of the four values it lacks, and wrapped as an Annotation appended to
    /// _list. Entries that are not dictionaries, lack the name, or carry another name are skipped.
    /// </summary>
    private void CounterUpdate(PdfArray array, PdfArray pages, PdfObject startCounter, PdfObject endCounter, PdfObject evenCounter, PdfObject oddCounter)
    {
        // A missing or non-array child entry ends this branch without error.
        if (array == null)
            return;

        int i = 0;

        while (i < array.Count)
        {
            PdfDictionary2 temp = array[i] as PdfDictionary2;

            if (temp != null)
            {
                PdfName key = temp[ResourceStrings.DecodeString("", 59394)] as PdfName;

                if (key != null)
                {
                    if (key.GetName() == ResourceStrings.DecodeString("", 60169))
                    {
                        // An inner node already on the current path would recurse forever, so it
                        // is skipped.
                        if (IsOnPageTreePath(temp))
                        {
                            i++;
                            continue;
                        }

                        // The overrides only change local parameters, so a sibling subtree still
                        // sees the values inherited from the parent.
                        PdfObject x;

                        x = temp[ResourceStrings.DecodeString("", 63598)];
                        if (x != null)
                            startCounter = x;

                        x = temp[ResourceStrings.DecodeString("", 58875)];
                        if (x != null)
                            endCounter = x;

                        x = temp[ResourceStrings.DecodeString("", 58909)];
                        if (x != null)
                            evenCounter = x;

                        x = temp[ResourceStrings.DecodeString("", 59627)];
                        if (x != null)
                            oddCounter = x;

                        // The node is pushed before the recursive call and popped in finally, so
                        // the path stays correct even when the call throws.
                        _pageTreePath.Add(temp);
                        try
                        {
                            CounterUpdate(temp[ResourceStrings.DecodeString("", 59642)] as PdfArray, pages, startCounter, endCounter, evenCounter, oddCounter);
                        }
                        finally
                        {
                            _pageTreePath.RemoveAt(_pageTreePath.Count - 1);
                        }
                    }
                    else if (key.GetName() == ResourceStrings.DecodeString("", 61147))
                    {
                        pages.Add(temp);
                        // Each leaf is pointed at this collection's dictionary, since after the
                        // walk it sits directly in that dictionary's flat array.
                        temp.Set(ResourceStrings.DecodeString("", 59612), GetProperties());

                        // If the root supplies a value and a middle node overrides it, a leaf
                        // without its own entry receives the middle node's value, while a leaf
                        // that has its own entry keeps it.
                        temp.AddIfMissing(ResourceStrings.DecodeString("", 63598), startCounter);
                        temp.AddIfMissing(ResourceStrings.DecodeString("", 58875), endCounter);
                        temp.AddIfMissing(ResourceStrings.DecodeString("", 58909), evenCounter);
                        temp.AddIfMissing(ResourceStrings.DecodeString("", 59627), oddCounter);

                        Annotation v = new Annotation(temp, _document);
                        _list.Add(v);
                    }
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Uses reference comparison, so a different dictionary with equal contents is not treated as
    /// an ancestor.
    /// </summary>
    private bool IsOnPageTreePath(PdfDictionary2 node)
    {
        for (int i = 0; i < _pageTreePath.Count; i++)
        {
            if (_pageTreePath[i] == node)
                return true;
        }

        return false;
    }

    private void ExtractPagesFromDom(PdfDictionary2 pagesTag)
    {
        PdfArray pages = new PdfArray();

        // The root is on the path from the start, so a child that lists the root is not descended.
        _pageTreePath.Clear();
        _pageTreePath.Add(pagesTag);
        try
        {
            CounterUpdate(pageCollection[ResourceStrings.DecodeString("", 59124)] as PdfArray, pages, pagesTag[ResourceStrings.DecodeString("", 58448)], pagesTag[ResourceStrings.DecodeString("", 63050)], pagesTag[ResourceStrings.DecodeString("", 61801)], pagesTag[ResourceStrings.DecodeString("", 61949)]);
        }
        finally
        {
            _pageTreePath.Clear();
        }
        // The root's four values have already been pushed into every leaf that lacked them, so
        // they are removed from the root.
        pagesTag.Remove(ResourceStrings.DecodeString("", 58448));
        pagesTag.Remove(ResourceStrings.DecodeString("", 63050));
        pagesTag.Remove(ResourceStrings.DecodeString("", 61801));
        pagesTag.Remove(ResourceStrings.DecodeString("", 61949));

        // Replaces the nested child array with the flat leaf array, so the tree becomes one level
        // deep.
        pagesTag.Set(ResourceStrings.DecodeString("", 59124), pages);
    }
}
