/// <summary>
/// Holds a color as four byte channels with a QuadFormat space and divides each by 255 for
/// ToComponents and ToString, so 255 becomes 1 and 128 about 0.502. Equality and hashing both use
/// only the channel values.
/// </summary>
class CmykColor : ColorModel
{

	private readonly byte cyan;

	private readonly byte magenta;

	private readonly byte yellow;

	private readonly byte black;

	/// <summary>
	/// Not readonly, so Clone can give the copy its own space instance.
	/// </summary>
	private FunctionBase space;

	public byte Cyan
	{
		get
		{
			return this.cyan;
		}
	}

	public byte Magenta
	{
		get
		{
			return this.magenta;
		}
	}

	public byte Yellow
	{
		get
		{
			return this.yellow;
		}
	}

	public byte Black
	{
		get
		{
			return this.black;
		}
	}

	public override FunctionBase Space
	{
		get
		{
			return this.space;
		}
	}

	public CmykColor(byte cyan, byte magenta, byte yellow, byte black)
	{
		this.cyan = cyan;
		this.magenta = magenta;
		this.yellow = yellow;
		this.black = black;
		this.space = new QuadFormat();
	}

	public override object Clone()
	{
		// MemberwiseClone already copies the four channel bytes, so only the space needs a
		// separate clone.
		CmykColor copy = base.MemberwiseClone() as CmykColor;
		copy.space = (this.space.Clone() as FunctionBase);
		return copy;
	}

	public override string ToString()
	{
		// The four scaled values are joined by the text from StringTable.bdnr(284217).
		return TextHelpers.FormatDecimal(cyan * 1f / 255f) + StringTable.bdnr(284217) + TextHelpers.FormatDecimal(magenta * 1f / 255f) + StringTable.bdnr(284217) + TextHelpers.FormatDecimal(yellow * 1f / 255f) + StringTable.bdnr(284217) + TextHelpers.FormatDecimal(black * 1f / 255f);
	}

	public override bool Equals(object obj)
	{
		CmykColor other = obj as CmykColor;
		if (other != null)
		{
			CmykColor color = obj as CmykColor;
			return color.cyan == this.cyan && color.magenta == this.magenta && color.yellow == this.yellow && color.black == this.black;
		}
		return false;
	}

	/// <summary>
	/// Equals compares channel values, and this hash is built from the same four channels, so
	/// equal colors hash alike.
	/// </summary>
	public override int GetHashCode()
	{
		// Each channel fills its own byte, so distinct colors give distinct hashes; cyan 200 alone
		// shifts past the sign bit and gives -939524096.
		return (this.cyan << 24) | (this.magenta << 16) | (this.yellow << 8) | this.black;
	}

	internal override float[] ToComponents()
	{
		return new float[]
		{
			cyan / 255f,
			magenta / 255f,
			yellow / 255f,
			black / 255f
		};
	}
}
