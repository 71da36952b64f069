/*
 * Holds a list of point paths alongside a PDF array of their coordinate arrays, so index i refers
 * to the same path in both. Adding or removing a path raises Changed, and so does any change
 * reported by a contained path.
 */
using System;
using System.Collections.Generic;

internal class ShapeCollection
{
	public ShapeCollection()
	{
		this.items = new PdfArray();
		this.paths = new System.Collections.Generic.List<PointPath>();
	}

	public ShapeCollection(System.Collections.Generic.IEnumerable<PointPath> source)
	{
		if (source == null)
		{
			throw new ArgumentNullException();
		}
		this.items = new PdfArray();
		this.paths = new System.Collections.Generic.List<PointPath>();
		System.Collections.Generic.IEnumerator<PointPath> enumerator = source.GetEnumerator();
		enumerator.Reset();
		while (enumerator.MoveNext())
		{
			this.items.Add(enumerator.Current.Coordinates);
			this.paths.Add(enumerator.Current);
			enumerator.Current.PathChanged += this.OnPathChanged;
		}
	}

	internal ShapeCollection(PdfArray items, Annotation transform)
	{
		this.items = items;
		this.transform = transform;
		this.paths = new System.Collections.Generic.List<PointPath>();
		for (int i = 0; i < this.items.Count; i++)
		{
			// A non-array entry gets an empty coordinate array, so every index still has a
			// wrapper.
			PdfArray coordinates = (items[i] as PdfArray) ?? new PdfArray();
			this.paths.Add(new PointPath(coordinates, transform));
			this.paths[i].PathChanged += this.OnPathChanged;
		}
	}

	public int Count
	{
		get
		{
			return this.items.Count;
		}
	}

	internal PdfArray Bounds
	{
		get
		{
			return this.items;
		}
	}

	internal Annotation Transform
	{
		get
		{
			return this.transform;
		}
		set
		{
			this.transform = value;
		}
	}

	public PointPath this[int index]
	{
		get
		{
			return this.paths[index];
		}
	}

	internal event ShapeChangedHandler Changed;

	public void Add(PointPath path)
	{
		if (path == null)
		{
			throw new ArgumentNullException();
		}
		// The collection stores a copy, so later edits to the caller's path do not reach it; the
		// copy takes the current transform as ClipBounds.
		PointPath copy = new PointPath();
		copy.ClipBounds = this.transform;
		copy.AddRange(path.ToArray());
		copy.PathChanged += this.OnPathChanged;
		this.items.Add(copy.Coordinates);
		this.paths.Add(copy);
		if (this.Changed != null)
		{
			this.Changed(this);
		}
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= this.items.Count)
		{
			throw new IndexOutOfRangeException();
		}
		// The handler is detached first, so the removed path stops raising Changed here.
		this.paths[index].PathChanged -= this.OnPathChanged;
		this.items.RemoveAt(index);
		this.paths.RemoveAt(index);
		if (this.Changed != null)
		{
			this.Changed(this);
		}
	}

	public void Clear()
	{
		// The count is read once and index 0 is removed repeatedly, raising Changed once per item;
		// an empty collection raises nothing.
		int num = this.Count;
		for (int i = 0; i < num; i++)
		{
			this.RemoveAt(0);
		}
	}

	private void OnPathChanged(object sender)
	{
		if (this.Changed != null)
		{
			this.Changed(this);
		}
	}

	private readonly PdfArray items;

	private readonly System.Collections.Generic.List<PointPath> paths;

	private Annotation transform;
}
