using System;
using System.Globalization;

/// <summary>
/// A PDF transformation matrix [a b 0; c d 0; e f 1], read by row and column: [0,0] = a,
/// [0,1] = b, [1,0] = c, [1,1] = d, [2,0] = e, [2,1] = f. Points are row vectors, so a point
/// (x, y) maps to (a*x + c*y + e, b*x + d*y + f), and in A * B the transformation A is applied
/// first. The text engine keeps a glyph's position in it: X and Y are the origin, Width and Height
/// the lengths of the transformed unit axes, Angle the direction of the baseline.
/// </summary>
internal class Matrix2
{
	private readonly double[] values = new double[6] { 1.0, 0.0, 0.0, 1.0, 0.0, 0.0 };

	/// <summary>
	/// The identity matrix.
	/// </summary>
	public Matrix2()
	{
	}

	public Matrix2(double a, double b, double c, double d, double e, double f)
	{
		this.values[0] = a;
		this.values[1] = b;
		this.values[2] = c;
		this.values[3] = d;
		this.values[4] = e;
		this.values[5] = f;
	}

	/// <summary>
	/// Reads the six numbers of a /Matrix entry (a b c d e f) as written in the file. Missing
	/// numbers keep their identity values.
	/// </summary>
	public Matrix2(string[] numbers)
	{
		for (int i = 0; i < numbers.Length && i < 6; i++)
		{
			this.values[i] = double.Parse(numbers[i], NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}

	public double this[int row, int column]
	{
		get
		{
			return this.values[row * 2 + column];
		}
		set
		{
			this.values[row * 2 + column] = value;
		}
	}

	/// <summary>
	/// The horizontal position of the origin (e).
	/// </summary>
	public double X
	{
		get
		{
			return this.values[4];
		}
		set
		{
			this.values[4] = value;
		}
	}

	/// <summary>
	/// The vertical position of the origin (f).
	/// </summary>
	public double Y
	{
		get
		{
			return this.values[5];
		}
		set
		{
			this.values[5] = value;
		}
	}

	/// <summary>
	/// The length of the transformed x unit vector: the width of an image placed by this matrix,
	/// or the horizontal scale of text.
	/// </summary>
	public double Width
	{
		get
		{
			return Math.Sqrt(this.values[0] * this.values[0] + this.values[1] * this.values[1]);
		}
	}

	/// <summary>
	/// The length of the transformed y unit vector: the height of an image placed by this matrix,
	/// or the vertical scale of text.
	/// </summary>
	public double Height
	{
		get
		{
			return Math.Sqrt(this.values[2] * this.values[2] + this.values[3] * this.values[3]);
		}
	}

	/// <summary>
	/// The direction of the transformed x axis in degrees, counterclockwise, from -180 to 180.
	/// </summary>
	public double Angle
	{
		get
		{
			return Math.Atan2(this.values[1], this.values[0]) * 180.0 / Math.PI;
		}
	}

	/// <summary>
	/// Angle rounded to whole degrees.
	/// </summary>
	public int Rotation
	{
		get
		{
			return (int)Math.Round(this.Angle);
		}
	}

	/// <summary>
	/// True when the x axis is turned around (a &lt; 0).
	/// </summary>
	public bool IsFlippedHorizontally
	{
		get
		{
			return this.values[0] < 0.0;
		}
	}

	/// <summary>
	/// True when the y axis is turned around (d &lt; 0).
	/// </summary>
	public bool IsFlippedVertically
	{
		get
		{
			return this.values[3] < 0.0;
		}
	}

	/// <summary>
	/// The text rise (Ts) in effect when the text engine made this glyph matrix; 0 for any other
	/// matrix. The rise is already in the position (it moved the origin up): this keeps how much
	/// of it came from the rise. Clone, Translate and Advance keep it; a product starts at 0.
	/// </summary>
	public double Rise { get; set; }

	public Matrix2 Clone()
	{
		Matrix2 copy = new Matrix2(this.values[0], this.values[1], this.values[2], this.values[3], this.values[4], this.values[5]);
		copy.Rise = this.Rise;
		return copy;
	}

	public static Matrix2 operator *(Matrix2 first, Matrix2 second)
	{
		return new Matrix2(
			first.values[0] * second.values[0] + first.values[1] * second.values[2],
			first.values[0] * second.values[1] + first.values[1] * second.values[3],
			first.values[2] * second.values[0] + first.values[3] * second.values[2],
			first.values[2] * second.values[1] + first.values[3] * second.values[3],
			first.values[4] * second.values[0] + first.values[5] * second.values[2] + second.values[4],
			first.values[4] * second.values[1] + first.values[5] * second.values[3] + second.values[5]);
	}

	/// <summary>
	/// Two matrices are equal when all six numbers are; two nulls are equal.
	/// </summary>
	public static bool operator ==(Matrix2 first, Matrix2 second)
	{
		if (object.ReferenceEquals(first, second))
		{
			return true;
		}
		if (object.ReferenceEquals(first, null) || object.ReferenceEquals(second, null))
		{
			return false;
		}
		for (int i = 0; i < 6; i++)
		{
			if (first.values[i] != second.values[i])
			{
				return false;
			}
		}
		return true;
	}

	public static bool operator !=(Matrix2 first, Matrix2 second)
	{
		return !(first == second);
	}

	public override bool Equals(object obj)
	{
		return this == obj as Matrix2;
	}

	public override int GetHashCode()
	{
		int hash = 17;
		for (int i = 0; i < 6; i++)
		{
			hash = hash * 31 + this.values[i].GetHashCode();
		}
		return hash;
	}

	/// <summary>
	/// The same transformation as a GDI+ matrix, for brushes and paths drawn with System.Drawing.
	/// </summary>
	public System.Drawing.Drawing2D.Matrix ToMatrix()
	{
		return new System.Drawing.Drawing2D.Matrix((float)this.values[0], (float)this.values[1], (float)this.values[2], (float)this.values[3], (float)this.values[4], (float)this.values[5]);
	}

	/// <summary>
	/// Maps a point from the space this matrix transforms into the target space.
	/// </summary>
	public PointD Transform(PointD point)
	{
		return new PointD(
			this.values[0] * point.X + this.values[2] * point.Y + this.values[4],
			this.values[1] * point.X + this.values[3] * point.Y + this.values[5]);
	}

	/// <summary>
	/// Returns a copy moved by (dx, dy) in the matrix's own space (the translation is applied
	/// before this matrix), as text is moved by Td or by a glyph's advance.
	/// </summary>
	public Matrix2 Translate(double dx, double dy)
	{
		Matrix2 moved = new Matrix2(1.0, 0.0, 0.0, 1.0, dx, dy) * this;
		moved.Rise = this.Rise;
		return moved;
	}

	/// <summary>
	/// Returns a copy moved along its own x axis, as the text position advances after a glyph.
	/// </summary>
	public Matrix2 Advance(double distance)
	{
		return this.Translate(distance, 0.0);
	}

	/// <summary>
	/// The straight distance between the origins of the two matrices.
	/// </summary>
	public double DistanceTo(Matrix2 other)
	{
		double dx = this.values[4] - other.values[4];
		double dy = this.values[5] - other.values[5];
		return Math.Sqrt(dx * dx + dy * dy);
	}

	/// <summary>
	/// How far this origin lies to the right of the other one (negative when to the left).
	/// </summary>
	public double DistanceX(Matrix2 other)
	{
		return this.values[4] - other.values[4];
	}

	/// <summary>
	/// How far this origin lies above the other one (negative when below).
	/// </summary>
	public double DistanceY(Matrix2 other)
	{
		return this.values[5] - other.values[5];
	}

	/// <summary>
	/// Returns a copy expressed in the coordinates of the page as it is shown: a page of the given
	/// width and height turned clockwise by rotation degrees (0, 90, 180 or 270; other values are
	/// taken modulo 360 and anything else is left unturned).
	/// </summary>
	public Matrix2 Rotate(double pageWidth, double pageHeight, int rotation)
	{
		rotation %= 360;
		if (rotation < 0)
		{
			rotation += 360;
		}
		switch (rotation)
		{
			case 90:
				return this * new Matrix2(0.0, -1.0, 1.0, 0.0, 0.0, pageWidth);
			case 180:
				return this * new Matrix2(-1.0, 0.0, 0.0, -1.0, pageWidth, pageHeight);
			case 270:
				return this * new Matrix2(0.0, 1.0, -1.0, 0.0, pageHeight, 0.0);
			default:
				return this.Clone();
		}
	}

	/// <summary>
	/// The matrix that maps the box from lowerLeft to upperRight onto the box from
	/// targetLowerLeft to targetUpperRight by scaling and moving it, as a form's transformed
	/// bounding box is fitted into an annotation's rectangle. An empty source side gives the
	/// scale 1 on that axis.
	/// </summary>
	public static Matrix2 FitBox(PointD lowerLeft, PointD upperRight, PointD targetLowerLeft, PointD targetUpperRight)
	{
		double width = upperRight.X - lowerLeft.X;
		double height = upperRight.Y - lowerLeft.Y;
		double scaleX = width == 0.0 ? 1.0 : (targetUpperRight.X - targetLowerLeft.X) / width;
		double scaleY = height == 0.0 ? 1.0 : (targetUpperRight.Y - targetLowerLeft.Y) / height;
		return new Matrix2(scaleX, 0.0, 0.0, scaleY, targetLowerLeft.X - lowerLeft.X * scaleX, targetLowerLeft.Y - lowerLeft.Y * scaleY);
	}
}
