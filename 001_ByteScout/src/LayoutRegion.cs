using System.Drawing;

/// <summary>
/// The layout region.
/// </summary>
internal class LayoutRegion
{
    private int _index;

    private System.Drawing.RectangleF _bounds;

    private float[] _values;

    internal LayoutRegion(int pageIndex, float x, float y, float width, float height, float[] semicoordinates)
    {
        Index = pageIndex;
        Bounds = new RectangleF(x, y, width, height);
        Values = semicoordinates;
    }

    internal LayoutRegion(int pageIndex, RectangleF textBox, float[] semicoordinates)
    {
        Index = pageIndex;
        Bounds = textBox;
        Values = semicoordinates;
    }

    /// <summary>
    /// Gets or sets the page index.
    /// </summary>
    public int Index
    {
        get
        {
            return _index;
        }

        internal set
        {
            _index = value;
        }
    }

    /// <summary>
    /// Gets or sets the rect.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    [Marker]
    public System.Drawing.RectangleF Bounds
    {
        get
        {
            return _bounds;
        }

        internal set
        {
            _bounds = value;
        }
    }

    /// <summary>
    /// Gets the x.
    /// </summary>
    public float X
    {
        get
        {
            return Bounds.X;
        }
    }

    /// <summary>
    /// Gets the y.
    /// </summary>
    public float Y
    {
        get
        {
            return Bounds.Y;
        }
    }

    /// <summary>
    /// Gets the width.
    /// </summary>
    public float Width
    {
        get
        {
            return Bounds.Width;
        }
    }

    /// <summary>
    /// Gets the height.
    /// </summary>
    public float Height
    {
        get
        {
            return Bounds.Height;
        }
    }

    /// <summary>
    /// Gets or sets the semicoordinates.
    /// </summary>
    public float[] Values
    {
        get
        {
            return _values;
        }

        internal set
        {
            _values = value;
        }
    }
}
