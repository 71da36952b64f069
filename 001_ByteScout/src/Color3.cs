using System;

/// <summary>
/// Base of the colours of the document model (GrayColor, RgbColor, ArgbColor): a colour space and its components.
/// </summary>
internal abstract class Color3 : ICloneable
{
	public abstract CurveKind Space
	{
		get;
	}

	public abstract object Clone();

	internal abstract float[] GetComponents();
}
