/*
 * Keeps an ordered, growable list of CellFormatMap rows with indexed read, append and removal.
 * Reads and removals outside 0..Count-1 throw IndexOutOfRangeException, and both enumerator forms
 * walk the same underlying list.
 */
using System;
using System.Collections;

internal class RowCollection2 : System.Collections.Generic.IEnumerable<CellFormatMap>, IEnumerable
{
    private System.Collections.Generic.List<CellFormatMap> alParagraphs = new System.Collections.Generic.List<CellFormatMap>();

    internal RowCollection2()
	{
	}

    public CellFormatMap this[int index]
    {
        get
        {
            if(index < 0 || index >= Count)
                throw new System.IndexOutOfRangeException();

            return alParagraphs[index];
        }
    }

    public int Count
	{
		get
		{
			return alParagraphs.Count;
		}
	}
		

	public void Add(CellFormatMap row)
	{
		alParagraphs.Add(row);
	}

    public void RemoveAt(int a)
    {
        // Removing shifts later rows down one index, so with three rows RemoveAt(0) leaves the
        // former row 1 at index 0.
        if (a < 0 || a >= Count)
            throw new System.IndexOutOfRangeException();

        alParagraphs.RemoveAt(a);
    }

	#region IEnumerable Members

	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public System.Collections.Generic.IEnumerator<CellFormatMap> GetEnumerator()
	{
		return this.alParagraphs.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
	#endregion
}
