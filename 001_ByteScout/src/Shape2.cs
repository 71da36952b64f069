/*
 * Holds a fill's state: border and fill colors, a shading kind, an angle, a level, an offset, a
 * spacing value, an opacity and a visibility flag. Apply and Remove set the kind, angle and level
 * from a Thickness value and a count. The two differ in the pattern value they store: Apply stores
 * LineFillType and the spacing, while Remove stores ArrowFillType and may set the offset. IStroke
 * exposes the same fields as the public properties, so both views stay in step.
 */
using System.Drawing;

internal class Shape2 : IStroke
{
	private Color borderColor = SystemColors.WindowText;

	private Color fillColor = SystemColors.Window;

	private Layer shapeType;

	private Weight22 alignment = Weight22.ArrowFillType;

	private Thickness position = Thickness.OutlineArrowType;

	private double angle;

	private double spacing;

	private double opacity;

	private int level;

	private int offset = 100;

	private bool visible;

	public Color BorderColor
	{
		get
		{
			return borderColor;
		}
		set
		{
			borderColor = value;
		}
	}

	public Color FillColor
	{
		get
		{
			return fillColor;
		}
		set
		{
			fillColor = value;
		}
	}

	internal Layer ShapeType
	{
		get
		{
			return shapeType;
		}
		set
		{
			shapeType = value;
		}
	}

	public Weight22 Alignment => alignment;

	public double Spacing => spacing;

	public Thickness Position => position;

	public int Level => level;

	internal double Angle
	{
		get
		{
			return angle;
		}
		set
		{
			angle = value;
		}
	}

	internal int Offset
	{
		get
		{
			return offset;
		}
		set
		{
			offset = value;
		}
	}

	public double Opacity2
	{
		get
		{
			return opacity;
		}
		set
		{
			// Out-of-range values are clamped rather than rejected: 1.7 is stored as 1.0 and -0.2
			// as 0.0.
			if (value > 1.0)
			{
				opacity = 1.0;
			}
			else if (value < 0.0)
			{
				opacity = 0.0;
			}
			else
			{
				opacity = value;
			}
		}
	}

	public bool Visible
	{
		get
		{
			return visible;
		}
		set
		{
			visible = value;
		}
	}

	public void Apply(Thickness thickness, int count, double spacingValue)
	{
		alignment = Weight22.LineFillType;
		position = thickness;
		// The angle is changed only for the Normal, Open and DoubleOpen kinds; for any other kind
		// it keeps whatever value it had before.
		switch (thickness)
		{
		case Thickness.GreenArrowType:
			shapeType = Layer.ShadeShape;
			break;
		case Thickness.RedArrowType:
			shapeType = Layer.ShadeCenter;
			break;
		case Thickness.NormalArrowType:
			shapeType = Layer.ShadeScale;
			angle = -45.0;
			break;
		case Thickness.OpenArrowType:
			shapeType = Layer.ShadeScale;
			angle = -135.0;
			break;
		case Thickness.DoubleOpenArrowType:
			shapeType = Layer.ShadeScale;
			angle = -90.0;
			break;
		default:
			shapeType = Layer.ShadeScale;
			break;
		}
		// Level rules: a count of 1 or less gives 1; the Green kind is capped at 2; other kinds
		// are capped at 4. For example, Red with a count of 3 gives 3, Green with 3 gives 2, and
		// Open with 7 gives 4.
		if (count <= 1)
		{
			level = 1;
		}
		else if (thickness == Thickness.GreenArrowType)
		{
			level = 2;
		}
		else if (count >= 4)
		{
			level = 4;
		}
		else
		{
			level = count;
		}
		// Spacing is taken as given, with no range check.
		spacing = spacingValue;
	}

	/// <summary>
	/// Chooses the kind, angle and level exactly as Apply does, but leaves spacing untouched and
	/// may also move the offset.
	/// </summary>
	public void Remove(Thickness thickness, int count)
	{
		alignment = Weight22.ArrowFillType;
		position = thickness;
		switch (thickness)
		{
		case Thickness.GreenArrowType:
			shapeType = Layer.ShadeShape;
			break;
		case Thickness.RedArrowType:
			shapeType = Layer.ShadeCenter;
			break;
		case Thickness.NormalArrowType:
			shapeType = Layer.ShadeScale;
			angle = -45.0;
			break;
		case Thickness.OpenArrowType:
			shapeType = Layer.ShadeScale;
			angle = -135.0;
			break;
		case Thickness.DoubleOpenArrowType:
			shapeType = Layer.ShadeScale;
			angle = -90.0;
			break;
		default:
			shapeType = Layer.ShadeScale;
			break;
		}
		if (count <= 1)
		{
			level = 1;
		}
		else if (thickness == Thickness.GreenArrowType)
		{
			level = 2;
		}
		else if (count >= 4)
		{
			level = 4;
		}
		else
		{
			level = count;
		}
		// The offset changes only for levels 3 (to -50) and 4 (to 50); for levels 1 and 2 it keeps
		// its last value, which starts at 100.
		int num = level;
		if (num == 3)
		{
			offset = -50;
		}
		else if (num == 4)
		{
			offset = 50;
		}
	}

	/// <summary>
	/// Only the shading kind is cleared; the colors, angle, level, offset and spacing keep their
	/// values.
	/// </summary>
	public void Reset()
	{
		shapeType = Layer.NoneArrowType;
	}

	// IStroke over the fill's own members.
	Color IStroke.Fill { get { return fillColor; } set { fillColor = value; } }

	Color IStroke.Stroke { get { return borderColor; } set { borderColor = value; } }

	Weight22 IStroke.Pattern => alignment;

	double IStroke.Weight => spacing;

	Thickness IStroke.Kind => position;

	int IStroke.Index => level;

	/// <summary>
	/// This goes through Opacity2, so values set via IStroke are clamped to 0..1 as well.
	/// </summary>
	double IStroke.Opacity { get { return Opacity2; } set { Opacity2 = value; } }

	bool IStroke.IsVisible { get { return visible; } set { visible = value; } }
}
