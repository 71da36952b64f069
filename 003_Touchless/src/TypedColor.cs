using System;

/// <summary>
/// Pairs a sampled color space with a byte-channel color; components, text and equality all come
/// from the inner color.
/// </summary>
class TypedColor : ColorBase
{

	private SampledFunction space;

	private ColorModel color;

	public override FunctionBase Space
	{
		get
		{
			return this.space;
		}
	}

	public TypedColor(SampledFunction space, ColorModel color)
	{
		// The inner color must have as many channels as the space, or CacheErrorTwelve is thrown.
		if (space.ChannelCount != color.Space.ChannelCount)
		{
			throw new CacheErrorTwelve();
		}
		this.space = space;
		this.color = color;
	}

	public override object Clone()
	{
		TypedColor copy = base.MemberwiseClone() as TypedColor;
		copy.space = (this.space.Clone() as SampledFunction);
		copy.color = (this.color.Clone() as ColorModel);
		return copy;
	}

	public override string ToString()
	{
		return this.color.ToString();
	}

	public override bool Equals(object obj)
	{
		if (!(obj is TypedColor))
		{
			return false;
		}
		// The spaces are not compared, so two typed colors whose inner colors are equal count as
		// equal.
		return this.color.Equals((obj as TypedColor).color);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	internal override float[] ToComponents()
	{
		return this.color.ToComponents();
	}
}
