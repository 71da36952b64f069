/*
 * Base for color values: each gives its space, a clone and its components.
 */
using System;

internal abstract class ColorModel : ICloneable
{
    public abstract CurveKind Space
    {
        get;
    }

    public abstract object Clone();

    internal abstract float[] GetComponents();
    protected ColorModel()
    { 
    }
}
