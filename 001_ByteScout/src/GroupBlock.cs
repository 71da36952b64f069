/*
 * Holds a named rectangle (position, size and a depth number) together with an ordered list of
 * Element3 children, and exposes the same data a second time under the Block member names. Text,
 * Left, Top, Index, CharCount, Glyphs and GetGlyph forward to Name, X, Y, Depth, ChildCount,
 * Children and GetChild. Right and Bottom are computed from the stored size. Every field except
 * the child list is fixed at construction.
 */
using System.Collections.Generic;
using System.Drawing;

/*
 * Defines a possibly complex element in a page.
 */
internal class GroupBlock : Block
{
	private readonly string formName;
	private readonly double x;
	private readonly double y;
	private readonly double width;
	private readonly double height;
	private readonly int depth;
	/// <summary>
	/// Not readonly only because the private Children setter can replace it; it starts empty.
	/// </summary>
	private List<Element3> children;
	public string Name
	{
		get
		{
			return formName;
		}
	}
	
	public double X
	{
		get
		{
			return x;
		}
	}
	
	public double Y
	{
		get
		{
			return y;
		}
	}
	
	public double Width
	{
		get
		{
			return width;
		}
	}
	
	public double Height
	{
		get
		{
			return height;
		}
	}
	
	public int Depth
	{
		get
		{
			return depth;
		}
	}
	
	internal GroupBlock(string name, double x, double y, double width, double height, int depth)
	{
		formName = name;
		this.x = x; this.y = y; this.width = width; this.height = height;
		this.depth = depth;
		// The class has no add method, so entries arrive through the list reference handed out by
		// Children or Glyphs, and ChildCount and GetChild see those changes.
		children = new List<Element3>();
	}
	
	[System.Runtime.InteropServices.ComVisible(false)]
	[MarkerAttribute]
	public RectangleF Bounds
	{
		get
		{
			// The doubles are narrowed to float here, so very large or very precise coordinates
			// lose digits in Bounds.
			return new RectangleF((float)X, (float)Y, (float)Width, (float)Height);
		}
	}
	
	public int ChildCount
	{
		get
		{
			return children.Count;
		}
	}
	
	[System.Runtime.InteropServices.ComVisible(false)]
	public List<Element3> Children
	{
		get
		{
			return children;
		}
		private set
		{
			children = value;
		}
	}
	
	public Element3 GetChild(int index)
	{
		// The List indexer throws ArgumentOutOfRangeException for any index outside 0 to
		// ChildCount - 1.
		return children[index];
	}

	// Block: the one caller (PdfTextExtractor.CreateGridSearch) builds a group from a found text
	// block, with the block's text as the name and the page index as the depth; the children are
	// the block's runs.
	public string Text
	{
		get
		{
			return Name;
		}
	}

	public double Left
	{
		get
		{
			return X;
		}
	}

	public double Top
	{
		get
		{
			return Y;
		}
	}

	public double Right
	{
		get
		{
			// Right and Bottom add the size to the origin, e.g. X 10 and Width 25 give Right 35.
			return X + Width;
		}
	}

	public double Bottom
	{
		get
		{
			return Y + Height;
		}
	}

	public int Index
	{
		get
		{
			return Depth;
		}
	}

	public int CharCount
	{
		get
		{
			return ChildCount;
		}
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public List<Element3> Glyphs
	{
		get
		{
			return Children;
		}
	}

	public Element3 GetGlyph(int nIndex)
	{
		return GetChild(nIndex);
	}
}
