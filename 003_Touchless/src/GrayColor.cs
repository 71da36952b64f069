/// <summary>
/// Wraps one gray byte with a MonoFormat space; ToComponents and ToString scale it by 1/255, so 51
/// becomes 0.2.
/// </summary>
class GrayColor : ColorModel
{

	private readonly byte gray;

	private FunctionBase space;

	public GrayColor(byte index)
	{
		this.gray = index;
		this.space = new MonoFormat();
	}

	public byte Gray
	{
		get
		{
			return this.gray;
		}
	}

	public override FunctionBase Space
	{
		get
		{
			return this.space;
		}
	}

	public override object Clone()
	{
		// The gray byte comes over with MemberwiseClone, so only the space is cloned separately.
		GrayColor copy = base.MemberwiseClone() as GrayColor;
		copy.space = (this.space.Clone() as FunctionBase);
		return copy;
	}

	public override string ToString()
	{
		return TextHelpers.FormatDecimal(gray * 1f / 255f);
	}

	public override bool Equals(object obj)
	{
		// A null or non-gray object gives false through the is test.
		return obj is GrayColor && (obj as GrayColor).gray == this.gray;
	}

	/// <summary>
	/// The hash follows value equality.
	/// </summary>
	public override int GetHashCode()
	{
		return this.gray.GetHashCode();
	}

	internal override float[] ToComponents()
	{
		return new float[]
		{
			gray / 255f
		};
	}
}
