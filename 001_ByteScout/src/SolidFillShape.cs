/// <summary>
/// Holds a fill color and an opacity stored as a fraction but exposed as a percentage. WriteTo
/// emits the color, preceded by its color space when profiled, then an ExtGState carrying the
/// opacity, resolved through options. WriteDelta emits only what changes when moving to another
/// SolidFillShape's state.
/// </summary>
internal class SolidFillShape : ShapeBase
{
    private ColorModel brush;
    /// <summary>
    /// Stored as a fraction, not a percent: setting OpacityPercent to 50 stores 0.5f, and both
    /// constructors start at 1f, which reads back as 100.
    /// </summary>
    private float opacity;
    public float OpacityPercent
    {
        get
        {
            return opacity * 100f;
        }

        set
        {
            // Bounds are inclusive, so 0 and 100 pass while 100.5 throws OpacityRangeException.
            if (value < 0f || value > 100f)
            {
                throw new OpacityRangeException();
            }

            opacity = value / 100f;
        }
    }

    public ColorModel Brush
    {
        get
        {
            return brush;
        }

        set
        {
            if (value == null)
            {
                throw new System.NullReferenceException();
            }

            brush = value;
        }
    }

    public SolidFillShape()
    {
        brush = new RgbColor(0, 0, 0);
        opacity = 1f;
    }

    public SolidFillShape(ColorModel color)
    {
        if (color == null)
        {
            throw new System.ArgumentNullException();
        }

        brush = color;
        opacity = 1f;
    }

    public override object Duplicate()
    {
        SolidFillShape copy = MemberwiseClone() as SolidFillShape;
        // MemberwiseClone copied only the brush reference, so the brush is cloned here; opacity is
        // a float and was already copied.
        copy.brush = brush.Clone() as ColorModel;
        return copy;
    }

    internal override void WriteTo(System.IO.MemoryStream stream, FileOptions options)
    {
        ColorWithProfile profiled = brush as ColorWithProfile;
        // The color space of a profiled color is written ahead of the color operator.
        if (profiled != null)
        {
            brush.Space.WriteAlternate(stream, options);
        }

        new NamedResourceOperator(brush).DecodeFromStream(stream);
        PdfDictionary2 state = new PdfDictionary2();
        state.Set(ResourceStrings.DecodeString("", 59114), new PdfNumber(opacity));
        new GraphicsStateName(options.Resolve(ResourceKind.ExtGState, state)).DecodeFromStream(stream);
    }

    internal override void WriteDelta(ShapeBase other, System.IO.MemoryStream stream, FileOptions options)
    {
        if (!(other is SolidFillShape))
        {
            other.WriteTo(stream, options);
            return;
        }

        // Everything written from here on comes from other, so the output switches to other's
        // color only when Equals reports a difference.
        if (!brush.Equals((other as SolidFillShape).brush))
        {
            if ((other as SolidFillShape).brush is ColorWithProfile)
            {
                (other as SolidFillShape).brush.Space.WriteAlternate(stream, options);
            }

            new NamedResourceOperator((other as SolidFillShape).Brush).DecodeFromStream(stream);
        }

        // Exact float comparison: 1f against 1f ends here with no graphics state written, while
        // 0.5f against 0.6f goes on.
        if (opacity.Equals((other as SolidFillShape).opacity))
        {
            return;
        }

        PdfDictionary2 state = new PdfDictionary2();
        state.Set(ResourceStrings.DecodeString("", 59229), new PdfNumber((other as SolidFillShape).opacity));
        new GraphicsStateName(options.Resolve(ResourceKind.ExtGState, state)).DecodeFromStream(stream);
    }
}
