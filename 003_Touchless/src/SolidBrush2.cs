/*
 * Single-colour brush with an opacity that writes a colour operator and a graphics-state
 * dictionary carrying the opacity; its transition writer emits only what differs from the next
 * solid brush.
 */
using System;
using System.IO;

internal class SolidBrush2 : BrushBase
{
    private ColorBase color;
    /// <summary>
    /// Opacity is kept as a fraction from 0 to 1; OpacityPercent scales it, so setting 50 stores
    /// 0.5 and reading it returns 50.
    /// </summary>
    private float opacity;

    public float OpacityPercent
    {
        get { return opacity * 100f; }
        set
        {
            // Values outside 0 to 100 throw CacheErrorFour and leave the opacity unchanged.
            if (value < 0f || value > 100f)
            {
                throw new CacheErrorFour();
            }
            opacity = value / 100f;
        }
    }

    public ColorBase Fill
    {
        get { return color; }
        set
        {
            if (value == null)
            {
                throw new NullReferenceException();
            }
            color = value;
        }
    }

    public SolidBrush2()
    {
        // The default brush is black at full opacity.
        color = new RgbColor(0, 0, 0);
        opacity = 1f;
    }

    public SolidBrush2(ColorBase color)
    {
        if (color == null)
        {
            throw new ArgumentNullException();
        }
        this.color = color;
        opacity = 1f;
    }

    public override object Clone()
    {
        SolidBrush2 copy = MemberwiseClone() as SolidBrush2;
        copy.color = color.Clone() as ColorBase;
        return copy;
    }

    internal override void WriteTo(MemoryStream stream, ExportProfile profile)
    {
        // A typed colour writes its colour space first, so the colour operator that follows can
        // refer to it.
        if (color is TypedColor)
        {
            color.Space.WriteReverse(stream, profile);
        }
        new ResourceNameOperator(color).WriteTo(stream);
        PdfDictionary2 state = new PdfDictionary2();
        state.Set(StringTable.Get(283297), new PdfNumber(opacity));
        // The opacity state is registered through profile.SetValue, and the value it returns is
        // written with the graphics-state operator.
        new GraphicsStateOperator(profile.SetValue(ContextKey.GraphicsState, state)).WriteTo(stream);
    }

    internal override void WriteTransition(BrushBase next, MemoryStream stream, ExportProfile profile)
    {
        SolidBrush2 nextBrush = next as SolidBrush2;
        if (nextBrush == null)
        {
            next.WriteTo(stream, profile);
            return;
        }
        // Going from black at 1.0 to black at 0.5 writes no colour, only a new state with 0.5;
        // equal colour and opacity write nothing at all.
        if (!color.Equals(nextBrush.color))
        {
            if (nextBrush.color is TypedColor)
            {
                nextBrush.color.Space.WriteReverse(stream, profile);
            }
            new ResourceNameOperator(nextBrush.Fill).WriteTo(stream);
        }
        if (opacity.Equals(nextBrush.opacity))
        {
            return;
        }
        PdfDictionary2 state = new PdfDictionary2();
        state.Set(StringTable.Get(283324), new PdfNumber(nextBrush.opacity));
        new GraphicsStateOperator(profile.SetValue(ContextKey.GraphicsState, state)).WriteTo(stream);
    }
}
