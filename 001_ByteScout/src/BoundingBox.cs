/*
 * Holds an axis-aligned box as left, top, right and bottom values. It offers intersection and
 * containment tests, tolerance-based equality, and a reading-order comparison. Union, Inflate,
 * Clone and Merge return new boxes instead of changing this one. Constructors put the smaller x
 * first, and the Left and Right setters throw a ControlException when left would exceed right; top
 * and bottom are stored as given. Tag, Style and Layer are carried along by Clone, and the PdfUtil
 * helpers fold lists of boxes into one enclosing box through Union.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

class BoundingBox : IComparable
{
   internal object Tag;
   internal CellRenderItem Style;
   internal TextSegment Layer;
   private void Validate(double[] coords)
   {
      if (coords[2] < coords[0])
      {
         throw new ControlException(string.Format("Right ({0}) can't be lesser than left ({1})", coords[2], coords[0]));
      }
   }

   /// <summary>
   /// Stored in left, top, right, bottom order; Width and Height are derived from these values.
   /// </summary>
   private double[] coordinates = new double[4];
   /// <summary>
   /// CompareTo uses this scaled by 0.01, while IsApproximatelyEqual uses it unscaled.
   /// </summary>
   internal double Tolerance = 20d;
   public BoundingBox()
   {
   }
   public BoundingBox(double[] coords)
   {
      // Left and right are swapped when needed, but top and bottom are not, so a box may have its
      // top below its bottom. Height stays positive through Math.Abs.
      this.coordinates[0] = Math.Min(coords[0], coords[2]);
      this.coordinates[1] = coords[1];
      this.coordinates[2] = Math.Max(coords[2], coords[0]);
      this.coordinates[3] = coords[3];
   }
   public BoundingBox(double left, double top, double right, double bottom)
   {
      this.coordinates[0] = Math.Min(left, right);
      this.coordinates[1] = top;
      this.coordinates[2] = Math.Max(left, right);
      this.coordinates[3] = bottom;
   }
   public BoundingBox(RectangleF rect)
   {
      this.coordinates[0] = Math.Min(rect.Left, rect.Right);
      this.coordinates[1] = rect.Top;
      this.coordinates[2] = Math.Max(rect.Right, rect.Left);
      this.coordinates[3] = rect.Bottom;
   }
   public BoundingBox(BoundingBox other)
   {
      this.CopyFrom(other);
   }
   public void CopyFrom(BoundingBox other)
   {
      this.coordinates[0] = other.Left;
      this.coordinates[1] = other.Top;
      this.coordinates[2] = other.Right;
      this.coordinates[3] = other.Bottom;
      // Only the four edges are copied; this box keeps its own Tolerance, Tag, Style and Layer.
      this.Validate(this.coordinates);
   }
   
   public bool IntersectsBox(BoundingBox other)
   {
      double left = other.Left;
      double right = this.Left + this.Width;
      // Uses strict comparisons on each axis, so boxes that only touch do not intersect. For
      // example, (0,0,10,10) and (10,0,20,10) fail because 10 < 10 is false.
      if (left < right && this.Left < other.Left + other.Width)
      {
         if (other.Top < this.Top + this.Height)
         {
            return this.Top < other.Top + other.Height;
         }
      }
      return false;
   }
   
   public bool IntersectsRectangle(RectangleF rect)
   {
      double left = (double)rect.Left;
      double right = this.Left + this.Width;
      if (left < right && this.Left < rect.Left + rect.Width)
      {
         if (rect.Top < this.Top + this.Height)
         {
            return this.Top < rect.Top + rect.Height;
         }
      }
      return false;
   }
   
   public int CompareTo(object other)
   {
      BoundingBox box = (BoundingBox)other;
      double top = this.Top;
      double otherTop = box.Top;
      double left = this.Left;
      double otherLeft = box.Left;
      // With the default Tolerance of 20 the slack is 0.2, so tops within it count as the same
      // line and the left edge decides the order.
      Sign2 vertical = PdfUtil.CompareWithTolerance(top, otherTop, this.Tolerance * 0.01);
      if (vertical == Sign2.Positive)
      {
         return 1;
      }
      if (vertical == Sign2.Negative)
      {
         return -1;
      }
      Sign2 horizontal = PdfUtil.CompareWithTolerance(left, otherLeft, this.Tolerance * 0.01);
      if (horizontal == Sign2.Positive)
      {
         return 1;
      }
      if (horizontal == Sign2.Negative)
      {
         return -1;
      }
      return 0;
   }
   
   public override bool Equals(object obj)
   {
      BoundingBox other = obj as BoundingBox;
      if (other != null)
      {
         // Compares all four edges with exact double equality; Tolerance, Tag, Style and Layer are
         // ignored.
         if (this.Left == other.Left && this.Top == other.Top && this.Right == other.Right)
         {
            return this.Bottom == other.Bottom;
         }
      }
      return false;
   }
   
   public bool IsSameBox(BoundingBox other)
   {
      if (other != null)
      {
         if (this.Left == other.Left && this.Top == other.Top && this.Right == other.Right)
         {
            return this.Bottom == other.Bottom;
         }
      }
      return false;
   }
   
   public bool IsNearLeft(BoundingBox other)
   {
      // Uses a fixed threshold of 10 units, independent of Tolerance; a null box never matches.
      return other != null && 10.0 > Math.Abs(this.Left - other.Left);
   }
   
   public bool IsApproximatelyEqual(BoundingBox other)
   {
      // Each check fails only when CompareWithTolerance reports Positive, with the unscaled
      // Tolerance as slack. Together the four checks test that other lies inside this box on every
      // edge, loosened by that slack.
      bool flag = Sign2.Positive != PdfUtil.CompareWithTolerance(this.Left, other.Left, this.Tolerance);
      if (flag)
      {
         flag = (Sign2.Positive != PdfUtil.CompareWithTolerance(other.Left + other.Width, this.Left + this.Width, this.Tolerance));
      }
      if (flag)
      {
         flag = (Sign2.Positive != PdfUtil.CompareWithTolerance(this.Top, other.Top, this.Tolerance));
      }
      if (flag)
      {
         flag = (Sign2.Positive != PdfUtil.CompareWithTolerance(other.Top + other.Height, this.Top + this.Height, this.Tolerance));
      }
      // When any edge check fails, left edges within 10 units still count as a match, even if the
      // sizes differ.
      if (!flag)
      {
         flag = this.IsNearLeft(other);
      }
      return flag;
   }
   
   public bool Contains(BoundingBox other)
   {
      double left = this.Left;
      double right = other.Left;
      // Edges may coincide, so a box contains itself.
      if (left <= right && other.Left + other.Width <= this.Left + this.Width)
      {
         if (this.Top <= other.Top)
         {
            return other.Top + other.Height <= this.Top + this.Height;
         }
      }
      return false;
   }
   
   public override int GetHashCode()
   {
      // Each value is truncated to uint and rotated by its own amount (Top by 13, Width by 26,
      // Height by 7) before the XOR. Fractional differences are dropped, and boxes that are Equal
      // get equal hashes.
      return (int)(uint)this.Left ^ ((int)(uint)this.Top << 13 | (int)((uint)this.Top >> 19)) ^ ((int)(uint)this.Width << 26 | (int)((uint)this.Width >> 6)) ^ ((int)(uint)this.Height << 7 | (int)((uint)this.Height >> 25));
   }
   
   public override string ToString()
   {
      return string.Format("X={0:F}, Y={1:F}, W={2:F}, H={3:F}", new object[]
      {
         this.Left,
         this.Top,
         this.Width,
         this.Height
      });
   }
   public double Left
   {
      get
      {
         return this.coordinates[0];
      }
      set
      {
         this.coordinates[0] = value;
         this.Validate(this.coordinates);
      }
   }
   public double Right
   {
      get
      {
         return this.coordinates[2];
      }
      set
      {
         this.coordinates[2] = value;
         this.Validate(this.coordinates);
      }
   }
   public double Bottom
   {
      get
      {
         return this.coordinates[3];
      }
      set
      {
         this.coordinates[3] = value;
      }
   }
   public double Top
   {
      get
      {
         return this.coordinates[1];
      }
      set
      {
         this.coordinates[1] = value;
      }
   }
   public double Width
   {
      get
      {
         return Math.Abs(this.coordinates[2] - this.coordinates[0]);
      }
      set
      {
         // Width and Height setters move Right or Bottom from the current Left or Top without
         // validating, so set Left or Top first when changing both.
         this.coordinates[2] = this.coordinates[0] + value;
      }
   }
   public double Height
   {
      get
      {
         return Math.Abs(this.coordinates[3] - this.coordinates[1]);
      }
      set
      {
         this.coordinates[3] = this.coordinates[1] + value;
      }
   }
   internal RectangleF AsRectangleF
   {
      get
      {
         return new RectangleF((float)this.Left, (float)this.Top, (float)this.Width, (float)this.Height);
      }
   }
   internal BoundingBox Union(BoundingBox other)
   {
      // Union clones its argument, so the result carries other's Tolerance, Tag, Style and Layer,
      // not this box's.
      BoundingBox box = other.Clone();
      // Left is set before Right, and the new Left is no greater than the clone's Right, so
      // Validate passes here.
      box.Left = Math.Min(other.Left, this.Left);
      box.Top = Math.Min(other.Top, this.Top);
      box.Right = Math.Max(other.Right, this.Right);
      box.Bottom = Math.Max(other.Bottom, this.Bottom);
      return box;
   }
   internal BoundingBox Inflate(double amount)
   {
      BoundingBox box = this.Clone();
      // A negative amount shrinks the box. Once its size exceeds half the width, Left or Right
      // crosses the other and Validate throws; top and bottom are not checked.
      box.Left -= amount;
      box.Top -= amount;
      box.Right += amount;
      box.Bottom += amount;
      return box;
   }
   internal BoundingBox InflateVertically(double amount)
   {
      BoundingBox box = this.Clone();
      box.Top -= amount;
      box.Bottom += amount;
      return box;
   }
   internal BoundingBox Clone()
   {
      // The array constructor copies the four values into the new box's own array, so the clone's
      // edges change independently of this box.
      return new BoundingBox(this.coordinates)
      {
         Tolerance = this.Tolerance,
         Tag = this.Tag,
         Style = this.Style,
         Layer = this.Layer
      };
   }
   internal BoundingBox Merge(BoundingBox other, bool intersect)
   {
      // The copy constructor takes only the edges, so the result gets this Tag (set below) but the
      // default Tolerance and no Style or Layer. This call also sets other's Tolerance to this
      // box's value.
      BoundingBox result = new BoundingBox(this);
      other.Tolerance = this.Tolerance;
      result.Tag = this.Tag;
      result.Left = Math.Min(result.Left, other.Left);
      result.Right = Math.Max(result.Right, other.Right);
      // The horizontal extent is always the union, and intersect chooses the vertical rule. For
      // example, (0,10,50,30) and (40,20,80,60) give (0,20,80,30) with intersect and (0,10,80,60)
      // without.
      bool flag = intersect;
      if (flag)
      {
         result.Top = Math.Max(result.Top, other.Top);
      }
      else
      {
         result.Top = Math.Min(result.Top, other.Top);
      }
      result.Bottom = ((flag) ? Math.Min(result.Bottom, other.Bottom) : Math.Max(result.Bottom, other.Bottom));
      return result;
   }
   internal void SetHorizontalBounds(BoundingBox other)
   {
      // Writes the array directly, so Validate does not run and left and right are taken exactly
      // as other has them.
      this.coordinates[0] = other.Left;
      this.coordinates[2] = other.Right;
   }
}

/// <summary>
/// The text layout's helpers for boxes (the rest are in PdfUtil.Layout.cs); they stand here
/// because they join the build with BoundingBox.
/// </summary>
internal static partial class PdfUtil
{
	/// <summary>
	/// How much of the first box's width lies across the second box's width, in percent.
	/// </summary>
	public static double HorizontalOverlap(BoundingBox box, BoundingBox other)
	{
		return RangeOverlap(box.Left, box.Right, other.Left, other.Right, false);
	}

	/// <summary>
	/// How much of the first box's area lies inside the second box, in percent.
	/// </summary>
	public static double OverlapPercent(BoundingBox box, BoundingBox other)
	{
		return CoveredPercent(box.AsRectangleF, other.AsRectangleF);
	}

	/// <summary>
	/// The smallest box that holds all the rectangles (an empty box for none).
	/// </summary>
	public static BoundingBox UnionBounds(RectangleF[] areas)
	{
		if (areas.Length == 0)
		{
			return new BoundingBox();
		}
		BoundingBox bounds = new BoundingBox(areas[0]);
		for (int i = 1; i < areas.Length; i++)
		{
			bounds = bounds.Union(new BoundingBox(areas[i]));
		}
		return bounds;
	}

	/// <summary>
	/// The smallest box that holds all the boxes (an empty box for none). The result is a new box
	/// with the first box's tag and style.
	/// </summary>
	public static BoundingBox GetBounds(List<BoundingBox> boxes)
	{
		if (boxes.Count == 0)
		{
			return new BoundingBox();
		}
		BoundingBox bounds = boxes[0].Clone();
		for (int i = 1; i < boxes.Count; i++)
		{
			// Union copies tag and style from its argument. Passing the running bounds as the
			// argument therefore keeps the first box's tag and style through every step.
			bounds = boxes[i].Union(bounds);
		}
		return bounds;
	}

	/// <summary>
	/// The smallest box that holds every box of every group (an empty box for none).
	/// </summary>
	public static BoundingBox GetEnvelope(List<List<BoundingBox>> groups)
	{
		BoundingBox envelope = null;
		foreach (List<BoundingBox> group in groups)
		{
			if (group.Count == 0)
			{
				// An empty group is skipped because GetBounds would return a box at the origin,
				// and the union would stretch the envelope out to it.
				continue;
			}
			BoundingBox bounds = GetBounds(group);
			// The running envelope is again the argument, so the first non-empty group's first box
			// supplies the result's tag and style.
			envelope = envelope == null ? bounds : bounds.Union(envelope);
		}
		return envelope ?? new BoundingBox();
	}
}
