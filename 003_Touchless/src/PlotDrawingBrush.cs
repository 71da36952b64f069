/*
 * Brush backed by a PlotDrawing, exposing its colour model, writer, blend mode, origin, radii and
 * six-number matrix. It writes the drawing to a content stream either in full or as a change from
 * the previous brush of the same type.
 */
using System;
using System.IO;

internal class PlotDrawingBrush : BrushBase
{
    /// <summary>
    /// The brush owns this drawing; Clone replaces it with a copy so that clones do not share it.
    /// </summary>
    private PlotDrawing drawing;

    public ColorModel Shape
    {
        get { return drawing.Model; }
        set
        {
            // A null colour model throws before it can reach the drawing.
            if (value == null)
            {
                throw new NullReferenceException();
            }
            drawing.Model = value;
        }
    }

    public PdfGraphics Extent
    {
        get { return drawing.Writer; }
    }

    public BlendKind Pen
    {
        get { return drawing.BlendMode; }
        set { drawing.BlendMode = value; }
    }

    public float MinimumWidth
    {
        get { return drawing.OriginX; }
    }

    public float MinimumHeight
    {
        get { return drawing.OriginY; }
    }

    public float CornerRadiusX
    {
        get { return drawing.RadiusStart; }
        set
        {
            // Radii here must be strictly positive: 0 throws, whereas AxialShadingBrush accepts 0.
            if (value <= 0f)
            {
                throw new ArgumentOutOfRangeException();
            }
            drawing.RadiusStart = value;
        }
    }

    public float CornerRadiusY
    {
        get { return drawing.RadiusEnd; }
        set
        {
            if (value <= 0f)
            {
                throw new ArgumentOutOfRangeException();
            }
            drawing.RadiusEnd = value;
        }
    }

    internal float[] DashPattern
    {
        get { return drawing.Matrix; }
        set
        {
            // Exactly six entries are required; any other length throws CacheException and keeps
            // the current matrix.
            if (value.Length != 6)
            {
                throw new CacheException();
            }
            drawing.Matrix = value;
        }
    }

    public PlotDrawingBrush(float width, float height)
    {
        // Zero width or height passes; only negative values throw, each with its own message from
        // the string table.
        if (width < 0f)
        {
            throw new ArgumentOutOfRangeException(StringTable.Get(283327));
        }
        if (height < 0f)
        {
            throw new ArgumentOutOfRangeException(StringTable.Get(283317));
        }
        drawing = new PlotDrawing(width, height);
    }

    public override object Clone()
    {
        // The shallow copy would share the drawing, so it is cloned and reassigned.
        PlotDrawingBrush copy = MemberwiseClone() as PlotDrawingBrush;
        copy.drawing = drawing.Clone() as PlotDrawing;
        return copy;
    }

    internal override void WriteTo(MemoryStream stream, ExportProfile profile)
    {
        drawing.WriteReverse(stream, profile);
    }

    internal override void WriteTransition(BrushBase next, MemoryStream stream, ExportProfile profile)
    {
        // A following PlotDrawingBrush is written through MatchesReverse against this drawing; any
        // other brush type writes its full state.
        if (next is PlotDrawingBrush)
        {
            drawing.MatchesReverse((next as PlotDrawingBrush).drawing, stream, profile);
            return;
        }
        next.WriteTo(stream, profile);
    }
}
