using System;

/// <summary>
/// Root of the color types: a space, a clone and float components.
/// </summary>
abstract class ColorBase : ICloneable
{
	

	public abstract FunctionBase Space
	{
		get;
	}

	public abstract object Clone();

	internal abstract float[] ToComponents();
}
