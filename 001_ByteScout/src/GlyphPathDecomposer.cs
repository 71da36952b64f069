/*
 * Converts a glyph slot's outline into a GDI+ GraphicsPath. Decompose flips the outline vertically
 * and shifts it so y grows downward from the top edge, changing the slot's outline in place.
 * FreeType then walks each contour and calls the four callbacks in order. Each callback adds a
 * segment starting at _lastPoint and advances it, and the move callback resets it at each contour
 * start. All coordinates are scaled by 1000.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using SharpFont;

internal class GlyphPathDecomposer
{
    private GraphicsPath _path;

    private PointF _lastPoint;

    private OutlineFuncs _callbacks;

    private FTMatrix _flipMatrix;

    public GlyphPathDecomposer()
    {
        // In 16.16 fixed point, 1 << 16 is 1.0, so this keeps x and negates y.
        this._flipMatrix = new FTMatrix(1 << 16, 0, 0, unchecked(-(1 << 16)));
        this._callbacks = new OutlineFuncs();
        this._callbacks.MoveFunction = new MoveToFunc(this.MoveToFunc);
        this._callbacks.LineFunction = new LineToFunc(this.LineToFunc);
        this._callbacks.ConicFunction = new ConicToFunc(this.ConicToFunc);
        this._callbacks.CubicFunction = new CubicToFunc(this.CubicToFunc);
    }

    public GraphicsPath Decompose(GlyphSlot glyphSlot)
    {
        this._path = new GraphicsPath();
        Outline outline = glyphSlot.Outline;
        BBox bboxstruct = outline.GetBBox();
        outline.Transform(this._flipMatrix);
        // After the flip, the outline's top lies at −Top, so shifting by Top brings it to y = 0.
        outline.Translate(0, bboxstruct.Top);
        outline.Decompose(this._callbacks, (IntPtr)GCHandle.Alloc(this));
        return this._path;
    }

    /// <summary>
    /// Only records where the contour starts; no segment is added. Returning 0 tells FreeType to
    /// keep walking.
    /// </summary>
    internal int MoveToFunc(ref FTVector to, IntPtr user)
    {
        this._lastPoint = new PointF(to.X.ToSingle() * 1000f, to.Y.ToSingle() * 1000f);
        return 0;
    }

    internal int LineToFunc(ref FTVector to, IntPtr user)
    {
        PointF pointf = new PointF(to.X.ToSingle() * 1000f, to.Y.ToSingle() * 1000f);
        this._path.AddLine(this._lastPoint, pointf);
        this._lastPoint = new PointF(pointf.X, pointf.Y);
        return 0;
    }

    internal int ConicToFunc(ref FTVector control, ref FTVector to, IntPtr user)
    {
        PointF pointf = new PointF(control.X.ToSingle() * 1000f, control.Y.ToSingle() * 1000f);
        PointF pointf2 = new PointF(to.X.ToSingle() * 1000f, to.Y.ToSingle() * 1000f);
        // A quadratic curve is raised to a cubic by placing the two control points two thirds of
        // the way toward the conic control. For example, start (0,0), control (3,3) and end (6,0)
        // give control points (2,2) and (4,2).
        PointF pointf3 = new PointF(this._lastPoint.X + (pointf.X - this._lastPoint.X) * 2f / 3f, this._lastPoint.Y + (pointf.Y - this._lastPoint.Y) * 2f / 3f);
        PointF pointf4 = new PointF(pointf.X + (pointf2.X - pointf.X) / 3f, pointf.Y + (pointf2.Y - pointf.Y) / 3f);
        this._path.AddBezier(this._lastPoint, pointf3, pointf4, pointf2);
        this._lastPoint = new PointF(pointf2.X, pointf2.Y);
        return 0;
    }

    internal int CubicToFunc(ref FTVector control1, ref FTVector control2, ref FTVector to, IntPtr user)
    {
        PointF pointf = new PointF(control1.X.ToSingle() * 1000f, control1.Y.ToSingle() * 1000f);
        PointF pointf2 = new PointF(control2.X.ToSingle() * 1000f, control2.Y.ToSingle() * 1000f);
        PointF pointf3 = new PointF(to.X.ToSingle() * 1000f, to.Y.ToSingle() * 1000f);
        this._path.AddBezier(this._lastPoint, pointf, pointf2, pointf3);
        this._lastPoint = new PointF(pointf3.X, pointf3.Y);
        return 0;
    }
}
