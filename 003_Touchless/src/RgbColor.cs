/// <summary>
/// Holds a color as three byte channels with a TriFormat space; ToComponents and ToString divide
/// each by 255, so (255, 128, 0) becomes 1, about 0.502 and 0.
/// </summary>
class RgbColor : ColorModel
{

	private readonly byte red;

	private readonly byte green;

	private readonly byte blue;

	private FunctionBase space;

	public byte Red
	{
		get
		{
			return this.red;
		}
	}

	public byte Green
	{
		get
		{
			return this.green;
		}
	}

	public byte Blue
	{
		get
		{
			return this.blue;
		}
	}

	public override FunctionBase Space
	{
		get
		{
			return this.space;
		}
	}

	public RgbColor(byte red, byte green, byte blue)
	{
		this.red = red;
		this.green = green;
		this.blue = blue;
		this.space = new TriFormat();
	}

	public override object Clone()
	{
		RgbColor copy = base.MemberwiseClone() as RgbColor;
		// MemberwiseClone copies the byte channels; the space is cloned so the copy does not share
		// it.
		copy.space = (this.space.Clone() as FunctionBase);
		return copy;
	}

	public override string ToString()
	{
		// The three scaled values are joined by the text from StringTable.bdnr(284219).
		return TextHelpers.FormatDecimal(red * 1f / 255f) + StringTable.bdnr(284219) + TextHelpers.FormatDecimal(green * 1f / 255f) + StringTable.bdnr(284219) + TextHelpers.FormatDecimal(blue * 1f / 255f);
	}

	public override bool Equals(object obj)
	{
		RgbColor other = obj as RgbColor;
		if (other != null)
		{
			RgbColor color = obj as RgbColor;
			return color.red == this.red && color.green == this.green && color.blue == this.blue;
		}
		return false;
	}

	/// <summary>
	/// This hash is derived from the channels, so equal colors hash the same.
	/// </summary>
	public override int GetHashCode()
	{
		// Each channel takes its own byte within 24 bits: (255, 128, 0) gives 16711680 + 32768 + 0
		// = 16744448.
		return (red << 16) | (green << 8) | blue;
	}

	internal override float[] ToComponents()
	{
		return new float[]
		{
			red / 255f,
			green / 255f,
			blue / 255f
		};
	}
}
