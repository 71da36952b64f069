/*
 * Brush that draws through an AxialShading object, exposing its content, blend mode, origin, start
 * and end radii and six-number matrix, and writing the shading either in full or as a change from
 * the previous brush.
 */
using System;
using System.IO;

internal class AxialShadingBrush : BrushBase
{
    /// <summary>
    /// The brush owns this shading; Clone gives each copy its own instance.
    /// </summary>
    private AxialShading shading;

    public PdfGraphics Bounds
    {
        get { return shading.Content; }
    }

    public BlendKind Pen
    {
        get { return shading.BlendMode; }
        set { shading.BlendMode = value; }
    }

    public float MinimumWidth
    {
        get { return shading.OriginX; }
    }

    public float MinimumHeight
    {
        get { return shading.OriginY; }
    }

    public float CornerRadiusX
    {
        get { return shading.RadiusStart; }
        set
        {
            // A radius may be zero but not negative; PlotDrawingBrush, by contrast, also rejects
            // zero.
            if (value < 0f)
            {
                throw new ArgumentException();
            }
            shading.RadiusStart = value;
        }
    }

    public float CornerRadiusY
    {
        get { return shading.RadiusEnd; }
        set
        {
            if (value < 0f)
            {
                throw new ArgumentException();
            }
            shading.RadiusEnd = value;
        }
    }

    internal float[] DashPattern
    {
        get { return shading.Matrix; }
        set
        {
            // The matrix must hold exactly six numbers; any other length throws CacheException and
            // leaves the old matrix in place.
            if (value.Length != 6)
            {
                throw new CacheException();
            }
            shading.Matrix = value;
        }
    }

    public AxialShadingBrush(float width, float height)
    {
        // Zero width or height is accepted; only negative values throw.
        if (width < 0f)
        {
            throw new ArgumentOutOfRangeException(StringTable.Get(283308));
        }
        if (height < 0f)
        {
            throw new ArgumentOutOfRangeException(StringTable.Get(283306));
        }
        shading = new AxialShading(width, height);
    }

    public override object Clone()
    {
        // MemberwiseClone copies fields shallowly, so the shading is cloned separately; otherwise
        // both brushes would edit one shading.
        AxialShadingBrush copy = MemberwiseClone() as AxialShadingBrush;
        copy.shading = shading.Clone() as AxialShading;
        return copy;
    }

    internal override void WriteTo(MemoryStream stream, ExportProfile profile)
    {
        shading.WriteReverse(stream, profile);
    }

    internal override void WriteTransition(BrushBase next, MemoryStream stream, ExportProfile profile)
    {
        // When the next brush is also axial, MatchesReverse writes from a comparison of the two
        // shadings; any other brush type is written in full.
        if (next is AxialShadingBrush)
        {
            shading.MatchesReverse((next as AxialShadingBrush).shading, stream, profile);
            return;
        }
        next.WriteTo(stream, profile);
    }
}
