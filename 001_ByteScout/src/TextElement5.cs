/// <summary>
/// Holds one piece of text with its font, position, angle, outline shape, link and alignment. It
/// defaults to 16-point Helvetica at 0,0 with no rotation, a black solid outline at 50 percent
/// opacity, no link and TopLeft alignment. Clone copies the values but shares the font, outline and
/// link objects with the original.
/// </summary>
internal class TextElement5 : ElementBase2 {
	private string _text;

	private PdfFont2 _font;

	private float _left;

	private float _top;

	private float _angle;

	private ShapeBase _outline;

	private ShapeBase2 _link;

	private TextAlignment _alignment;

	public string Text
	{
		get
		{
			return _text;
		}
		set
		{
			// Null becomes empty here, but the constructor assigns the field directly, so a null
			// passed there stays null.
			_text = value ?? "";
		}
	}

	public float Left
	{
		get
		{
			return _left;
		}
		set
		{
			_left = value;
		}
	}

	public float Top
	{
		get
		{
			return _top;
		}
		set
		{
			_top = value;
		}
	}

	public float Angle
	{
		get
		{
			return _angle;
		}
		set
		{
			_angle = value;
		}
	}

	public PdfFont2 Font
	{
		get
		{
			return _font;
		}
		set
		{
			if (value == null)
			{
				throw new System.ArgumentNullException();
			}
			_font = value;
		}
	}

	public ShapeBase Outline
	{
		get
		{
			return _outline;
		}
		set
		{
			_outline = value;
		}
	}

	public ShapeBase2 Link
	{
		get
		{
			return _link;
		}
		set
		{
			_link = value;
		}
	}

	public TextAlignment Alignment
	{
		get
		{
			return _alignment;
		}
		set
		{
			_alignment = value;
		}
	}

	public TextElement5(string text)
	{
		_font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 16f);
		_text = text;
		Left = 0f;
		Top = 0f;
		Angle = 0f;
		Outline = new SolidFillShape(new RgbColor(0, 0, 0))
		{
			OpacityPercent = 50f
		};
		Link = null;
		Alignment = TextAlignment.TopLeft;
	}

	public override object Clone()
	{
		return new TextElement5(_text)
		{
			Left = Left,
			Top = Top,
			Angle = Angle,
			Font = Font,
			Outline = Outline,
			Link = Link,
			Alignment = Alignment
		};
	}
}
