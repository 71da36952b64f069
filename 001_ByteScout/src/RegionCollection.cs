using System.Collections.Generic;

using System;

/// <summary>
/// Public callers can read, index and enumerate; adding, inserting and removing are internal or
/// explicit interface members.
/// </summary>
internal class RegionCollection : ICollection<LayoutRegion>
{
	private readonly List<LayoutRegion> list = new List<LayoutRegion>();
	
	/// <summary>
	/// Internal access to the List contained in this class
	/// </summary>
	internal List<LayoutRegion> Items
	{
		get
		{
			return list;
		}
	}
	
	/// <summary>
	/// Provides access to the block at a specified index
	/// </summary>
	public LayoutRegion this[int index]
	{
		get
		{
			return list[index];
		}
		set
		{
			list[index] = value;
		}
	}
	
	/// <summary>
	/// Copies the elements of this collection to a new array
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public LayoutRegion[] ToArray3()
	{
		// GetRange copies the whole list, so the returned array is a snapshot and later changes to
		// the collection do not affect it.
		return list.GetRange(0, Count).ToArray();
	}
	
	#region ICollection<LayoutRegion>
	
	/// <summary>
	/// Gets the count of blocks in this collection
	/// </summary>
	public int Count
	{
		get
		{
			return list.Count;
		}
	}
	
	/// <summary>
	/// Returns a value indicating whether this collection is read-only
	/// </summary>
	public bool IsReadOnly
	{
		// Reports read-only even though the explicit Add, Clear and Remove still change the list;
		// callers that honour this flag will not modify it.
		get
		{
			return true;
		}
	}
	
	/// <summary>
	/// Returns an enumerator for this collection
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public IEnumerator<LayoutRegion> GetEnumerator()
	{
		return list.GetEnumerator();
	}
	
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return list.GetEnumerator();
	}
	
	#endregion
	
	#region Direct list access
	
	internal void Add(int pageIndex, float x, float y, float width, float height, float[] columns)
	{
		list.Add(new LayoutRegion(pageIndex, x, y, width, height, columns));
	}
	
	internal void Add(int pageIndex, System.Drawing.RectangleF bounds, float[] columns)
	{
		list.Add(new LayoutRegion(pageIndex, bounds, columns));
	}
	
	
	#endregion
	
	#region Explicit ICollection<LayoutRegion> implementation
	
	void System.Collections.Generic.ICollection<LayoutRegion>.Add(LayoutRegion item)
	{
		list.Add(item);
	}
	
	void System.Collections.Generic.ICollection<LayoutRegion>.Clear()
	{
		list.Clear();
	}
	
	bool System.Collections.Generic.ICollection<LayoutRegion>.Contains(LayoutRegion item)
	{
		return list.Contains(item);
	}
	
	void System.Collections.Generic.ICollection<LayoutRegion>.CopyTo(LayoutRegion[] array, int arrayIndex)
	{
		list.CopyTo(array, arrayIndex);
	}
	
	bool System.Collections.Generic.ICollection<LayoutRegion>.Remove(LayoutRegion item)
	{
		return list.Remove(item);
	}
	
	#endregion
	
	#region Internal List methods
	
	internal int IndexOf(LayoutRegion item)
	{
		return list.IndexOf(item);
	}
	
	internal void Insert(int index, LayoutRegion value)
	{
		list.Insert(index, value);
	}
	
	internal void RemoveAt(int index)
	{
		 list.RemoveAt(index);
	}
	
	#endregion
	public void Sort()
	{
		// Orders regions by page index first, then by Y, then by X when the Y values are
		// effectively equal, so reading order runs top to bottom and left to right within each
		// page.
		list.Sort(delegate(LayoutRegion a, LayoutRegion b) {
				if (a.Index < b.Index) return -1;
				if (a.Index > b.Index) return 1;
				float d = a.Y - b.Y;
				// Only an exact tie in Y falls through to X; even a tiny difference in Y decides
				// the order, so nearly aligned regions are not grouped into one row.
				if (Math.Abs(d) < float.Epsilon) d = a.X - b.X;
				if (d < 0) return -1;
				if (d > 0) return 1;
				return 0;
		});
	}
}
