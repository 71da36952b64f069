using System.Collections;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;

internal class PointPath
{
    private readonly PdfArray coordinates;

    private Annotation annotation;

    internal event PathChangedHandler PathChanged;

    /// <summary>
    /// Gets or sets the annotation whose bounds define the local coordinate system of the points.
    /// </summary>
    internal Annotation ClipBounds { get { return annotation; } set { annotation = value; } }

    /// <summary>
    /// Creates a new, empty shape.
    /// </summary>
    public PointPath()
    {
        coordinates = new PdfArray();
    }

    /// <summary>
    /// Creates a new shape from the sequence of points. The points have no associated annotation.
    /// </summary>
    /// <param name="points">Collection of points for the current path.</param>
    public PointPath(IEnumerable<PointF> points)
    {
        if (points == null)
        {
            throw new System.ArgumentNullException();
        }
        coordinates = new PdfArray();
        IEnumerator<PointF> enumerator = points.GetEnumerator();
        enumerator.Reset();
        while (enumerator.MoveNext())
        {
            PointF point = enumerator.Current;
            coordinates.Add(new PdfNumber(point.X));
            coordinates.Add(new PdfNumber(point.Y));
        }
    }

    /// <summary>
    /// Creates a shape over an existing coordinate array and its annotation.
    /// </summary>
    internal PointPath(PdfArray coordinates, Annotation annotation)
    {
        this.coordinates = coordinates;
        this.annotation = annotation;
    }

    /// <summary>
    /// Gets the number of points in the path.
    /// </summary>
    public int Count { get { return coordinates.Count / 2; } }

    /// <summary>
    /// Gets the internal path object for the current path.
    /// </summary>
    internal PdfArray Coordinates { get { return coordinates; } }

    /// <summary>
    /// Returns the point in the current path at a given index.
    /// </summary>
    /// <param name="index">Index of the point.</param>
    /// <returns>The point at the index.</returns>
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public PointF this[int index]
    {
        get
        {
            PdfNumber xNumber;
            PdfNumber yNumber;
            if (index < 0 || index >= coordinates.Count / 2)
            {
                throw new System.IndexOutOfRangeException();
            }
            xNumber = coordinates[index * 2] as PdfNumber;
            yNumber = coordinates[index * 2 + 1] as PdfNumber;
            float x = (float)(null != xNumber ? xNumber.GetValue() : 0);
            float y = (float)(null != yNumber ? yNumber.GetValue() : 0);
            if (annotation != null)
            {
                x = x - annotation.Bounds.Left;
                y = annotation.Bounds.Bottom - y;
            }
            return new PointF(x, y);
        }
        set
        {
            if (index < 0 || index >= coordinates.Count / 2)
            {
                throw new System.IndexOutOfRangeException();
            }
            if (annotation != null)
            {
                value.X = value.X + annotation.Bounds.Left;
                value.Y = annotation.Bounds.Bottom - value.Y;
            }
            coordinates.RemoveAt(index * 2);
            coordinates.RemoveAt(index * 2);
            coordinates.InsertAt(index * 2, new PdfNumber(value.Y));
            coordinates.InsertAt(index * 2, new PdfNumber(value.X));
            if (null != PathChanged)
            {
                PathChanged(this);
            }
        }
    }

    /// <summary>
    /// Adds a new point to the end of the path.
    /// </summary>
    /// <param name="x">The X-coordinate (in local coordinate system) of the new point.</param>
    /// <param name="y">The Y-coordinate (in local coordinate system) of the new point.</param>
    public void AddPoint(float x, float y)
    {
        coordinates.Add(new PdfNumber(0));
        coordinates.Add(new PdfNumber(0));
        this[Count - 1] = new PointF(x, y);
    }

    /// <summary>
    /// Adds a new point to the end of the path.
    /// </summary>
    /// <param name="point">The new point to add.</param>
    [ComVisible(false)]
    public void AddPoint(PointF point)
    {
        coordinates.Add(new PdfNumber(0));
        coordinates.Add(new PdfNumber(0));
        this[Count - 1] = point;
    }

    /// <summary>
    /// Adds a collection of points to the end of the path.
    /// </summary>
    /// <param name="points">Sequence of points to add to the path.</param>
    [ComVisible(false)]
    public void AddRange(IEnumerable<PointF> points)
    {
        if (points == null)
        {
            throw new System.ArgumentNullException();
        }
        IEnumerator<PointF> enumerator = points.GetEnumerator();
        enumerator.Reset();
        while (enumerator.MoveNext())
        {
            AddPoint(enumerator.Current);
        }
    }

    /// <summary>
    /// Removes the vertex at a given index.
    /// </summary>
    /// <param name="index">Index of the point to remove.</param>
    public void RemoveAt(int index)
    {
        if (index < 0 || index >= coordinates.Count / 2)
        {
            throw new System.IndexOutOfRangeException();
        }
        coordinates.RemoveAt(index * 2);
        coordinates.RemoveAt(index * 2);
        if (null != PathChanged)
        {
            PathChanged(this);
        }
    }

    /// <summary>
    /// Inserts a new vertex at a given index.
    /// </summary>
    /// <param name="index">Index of the new point.</param>
    /// <param name="p">The new point to insert.</param>
    public void SetPoint(int index, PointF p)
    {
        if (index < 0 || index >= coordinates.Count / 2)
        {
            throw new System.IndexOutOfRangeException();
        }
        coordinates.InsertAt(index * 2, new PdfNumber(0));
        coordinates.InsertAt(index * 2, new PdfNumber(0));
        this[index] = p;
    }

    /// <summary>
    /// Clears the shape, removing all points.
    /// </summary>
    public void Clear()
    {
        coordinates.Clear();
        if (null != PathChanged)
        {
            PathChanged(this);
        }
    }

    /// <summary>
    /// Returns all points in the shape as an array of PointF elements.
    /// </summary>
    /// <returns>Points in the shape.</returns>
    public PointF[] ToArray()
    {
        PointF[] res = new PointF[Count];
        for (int i = 0; i < res.Length; ++i)
        {
            res[i] = this[i];
        }
        return res;
    }
}
