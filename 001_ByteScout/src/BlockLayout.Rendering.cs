/*
 * Paints and measures a page's vector items with GDI+ and turns them into the rule boxes kept on
 * the layout. RenderElementCore runs in one of two modes: it either paints a segment's shading,
 * fill and stroke onto a Graphics, or, with its measure flag set, paints nothing and returns the
 * bounds of the segment's paths through GetPathBounds. BuildBands and CollectSegments use the
 * measure mode to turn floating segments into boxes. BuildBands then sorts, deduplicates and
 * merges them into horizontal and vertical lists held on the instance. Other helpers map a
 * rectangle to output coordinates, build font CSS, and report progress through ProgressCallback,
 * where a raised flag becomes a CancelledException at each check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PDFCore.Rendering;

internal partial class BlockLayout : IDisposable
{
    /// <summary>
    /// Returns one bounding rectangle per run of points whose GDI+ path type byte is 1
    /// (PathPointType.Line). Runs of any other type are skipped. The walk is tried at most twice: a
    /// CancelledException is rethrown at once, any other failure starts the walk again from
    /// scratch, and if both tries fail the result is null. An empty path gives an empty array.
    /// </summary>
    internal RectangleF[] GetPathBounds(System.Drawing.Drawing2D.GraphicsPath a)
    {
        for (int i = 0; i < 2; i++)
        {
            try
            {
                List<RectangleF> list = new List<RectangleF>();
                System.Drawing.Drawing2D.GraphicsPathIterator graphicsPathIterator = new System.Drawing.Drawing2D.GraphicsPathIterator(a);
                graphicsPathIterator.Rewind();
                int j = 0;
                for (;;)
                {
                    // Polls for cancellation on the first subpath and then on every hundredth, so
                    // long paths can still be stopped without calling the callback on every step.
                    if (j++ % 100 == 0)
                    {
                        this.CheckCancelled();
                    }
                    int subpathStart;
                    int subpathEnd;
                    bool isClosed;
                    if (graphicsPathIterator.NextSubpath(out subpathStart, out subpathEnd, out isClosed) == 0)
                    {
                        break;
                    }
                    byte b = 0;
                    int startIndex;
                    int endIndex;
                    // Reads the type of the next run of same-typed points. Its start and end
                    // indexes select the points that are copied below.
                    if (graphicsPathIterator.NextPathType(out b, out startIndex, out endIndex) == 0)
                    {
                        break;
                    }
                    if (b != 1)
                    {
                        continue;
                    }
                    // The buffers are sized to the whole path, and CopyData fills them from index
                    // 0 and returns how many points it wrote.
                    PointF[] array = new PointF[graphicsPathIterator.Count];
                    byte[] array2 = new byte[graphicsPathIterator.Count];
                    int num2 = graphicsPathIterator.CopyData(ref array, ref array2, startIndex, endIndex);
                    // The points are copied into arrays of exactly that count, because the
                    // GraphicsPath constructor takes every element of the arrays it is given.
                    PointF[] array3 = new PointF[num2];
                    byte[] array4 = new byte[num2];
                    int num3 = 0;
                    while (num3 < num2)
                    {
                        array3[num3] = array[num3];
                        array4[num3] = array2[num3];
                        num3++;
                    }
                    // A temporary path is built only to ask GDI+ for the bounds, and the using
                    // block disposes it straight away.
                    using (System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath(array3, array4))
                    {
                        list.Add(graphicsPath.GetBounds());
                    }
                }
                return list.ToArray();
            }
            catch (CancelledException)
            {
                throw;
            }
            catch
            {
                continue;
            }
        }
        return null;
    }

    /// <summary>
    /// Painting entry point: always runs in paint mode, with rendering hints applied and nothing
    /// measured. The optional bitmap is the backdrop used for Multiply blending.
    /// </summary>
    protected RectangleF[] RenderElement(ref TextSegment a, ref System.Drawing.Graphics b, System.Drawing.Bitmap c = null)
    {
        return this.RenderElementCore(ref a, ref b, false, c);
    }

    /// <summary>
    /// Handles one segment. When c is false it paints onto b and returns null. When c is true it
    /// paints nothing and returns the bounds of each path that would have been filled or stroked,
    /// which lets b be null in that mode. The optional bitmap d is only read for Multiply fills.
    /// </summary>
    protected RectangleF[] RenderElementCore(ref TextSegment a, ref System.Drawing.Graphics b, bool c, System.Drawing.Bitmap d = null)
    {
        // Hints are set only when painting, because in measure mode b can be null.
        if (!c)
        {
            BlockLayout.ApplyRenderingHints(b, this.RulesA, this.RulesB, this.RulesC);
        }
        List<System.Drawing.RectangleF> list = new List<System.Drawing.RectangleF>();
        // A segment whose Text is "shading" is painted from its shading factory and clip paths,
        // and it never reaches the normal fill and stroke code below.
        bool flag = a.Text == "shading";
        if (flag)
        {
            // These are the extents of a box rotated by Rotation2 degrees, using BoxHeight and
            // BoxLeft as its sides. At 0 degrees num is BoxHeight and num2 is BoxLeft. At 90
            // degrees the two swap, apart from tiny cosine rounding. They go to CreateBrush in the
            // order num2, num.
            double num = Math.Abs(Math.Cos(PdfUtil.ToRadians(this.Rotation2))) * this.BoxHeight + Math.Abs(Math.Sin(PdfUtil.ToRadians(this.Rotation2))) * this.BoxLeft;
            double num2 = Math.Abs(Math.Sin(PdfUtil.ToRadians(this.Rotation2))) * this.BoxHeight + Math.Abs(Math.Cos(PdfUtil.ToRadians(this.Rotation2))) * this.BoxLeft;
            System.Drawing.Drawing2D.GraphicsPath shadingPath = null;
            // The last clip path in the scheme is the area that gets shaded. With no clip paths
            // nothing is drawn or measured.
            if (a.Scheme.Paths.Count > 0)
            {
                shadingPath = a.Scheme.Paths[a.Scheme.Paths.Count - 1];
            }
            if (shadingPath != null)
            {
                shadingPath.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                // The brush alpha comes from the stroke colour's alpha channel. A null brush ends
                // the call with null, even in measure mode.
                System.Drawing.Brush shadingBrush = a.ShadingFactory.CreateBrush(a.StartMatrix, this.ScaleX, this.ScaleY, this.RotatedHeight, num2, num, a.Scheme.StrokeColor.A);
                if (shadingBrush == null)
                {
                    return null;
                }
                if (a.ShadingFactory.ShadingPath != null)
                {
                    if (c)
                    {
                        list.AddRange(this.GetPathBounds(shadingPath));
                    }
                    else
                    {
                        try
                        {
                            // When a second clip region exists, the path is first filled with
                            // GradientBrush. The shading is then painted only where ShadingPath intersects. The
                            // previous clip is restored afterwards so later items are not clipped.
                            b.FillPath(a.ShadingFactory.GradientBrush, shadingPath);
                            System.Drawing.Region clip = b.Clip;
                            b.SetClip(a.ShadingFactory.ShadingPath, System.Drawing.Drawing2D.CombineMode.Intersect);
                            b.FillPath(shadingBrush, shadingPath);
                            // Setting Clip back to the saved region undoes the Intersect above.
                            // Any OverflowException is swallowed, so that single shading is left
                            // unpainted.
                            b.Clip = clip;
                        }
                        catch (OverflowException)
                        {
                        }
                    }
                }
                else if (c)
                {
                    list.AddRange(this.GetPathBounds(shadingPath));
                }
                else
                {
                    b.FillPath(shadingBrush, shadingPath);
                }
            }
            if (c)
            {
                return list.ToArray();
            }
            return null;
        }
        // Builds the device-space paths for the segment. OutlinePath is the path that is filled
        // and measured for fills, and FillPath is the path that is stroked and measured for
        // strokes.
        ShadingPaths shadingPaths = PathConverter.BuildPath(ref a, this.BoxLeft, this.BoxRight, this.BoxHeight, this.BoxBottom, this.ScaleX, this.ScaleY, this.RotatedHeight, this.Rotation2, this.PageScale);
        System.Drawing.Color color = a.Scheme.FillColor;
        System.Drawing.Color color2 = a.Scheme.StrokeColor;
        // XOR with 0xFFFFFF flips the red, green and blue bits and keeps alpha. For example,
        // opaque red FFFF0000 becomes FF00FFFF, which is cyan.
        if (this.invertColors)
        {
            color = System.Drawing.Color.FromArgb(color.ToArgb() ^ 16777215);
            color2 = System.Drawing.Color.FromArgb(color2.ToArgb() ^ 16777215);
        }
        // A segment is filled when either the even-odd flag or the plain fill flag is set. The
        // flag that is set then picks the GDI+ fill mode further down.
        if ((a.Orientation & PdfUtil.ItemFlags.EvenOddFill) == PdfUtil.ItemFlags.EvenOddFill || (a.Orientation & PdfUtil.ItemFlags.Fill) == PdfUtil.ItemFlags.Fill)
        {
            if (c)
            {
                list.AddRange(this.GetPathBounds(shadingPaths.OutlinePath));
            }
            else
            {
                System.Drawing.Brush brush = null;
                if (PdfUtil.StartsWithText(a.Scheme.ColorSpace, "/Pattern"))
                {
                    // Drops the eight characters of "/Pattern", so "/Pattern/P1" leaves "/P1" as
                    // the pattern name. A bare "/Pattern" falls back to a solid brush in the fill
                    // colour.
                    string name = a.Scheme.ColorSpace.Substring(8);
                    if (name != "")
                    {
                        // The pattern colour space builds its brush from the document, the
                        // segment's start matrix and this layout. It is given both the fill and
                        // the stroke colour.
                        PatternColorSpace dex = new PatternColorSpace(name, this.Document, a.StartMatrix, this);
                        brush = dex.CreateBrush(color, color2);
                    }
                    else
                    {
                        brush = new SolidBrush(color);
                    }
                }
                else
                {
                    // A white fill with black StrokeColor, full FillAlpha/StrokeAlpha, RenderMode 0 and a clip
                    // path is dropped when its outline is a 5-point rectangle that lies inside the
                    // first clip path's bounds once rounded. The early return also skips this
                    // item's stroke.
                    if (color.Name == "ffffffff" && a.Scheme.IsFilled && a.Scheme.StrokeColor.Name == "ff000000" && a.Scheme.FillAlpha == 1.0 && a.Scheme.StrokeAlpha == 1.0 && a.Scheme.RenderMode == 0 && a.Scheme.Paths.Count > 0)
                    {
                        // Bounds of the first clip path, which the 5-point outline is compared
                        // against.
                        RectangleF a2 = a.Scheme.Paths[0].GetBounds();
                        if (shadingPaths.OutlinePath.PointCount == 5)
                        {
                            Rectangle rect = Rectangle.Round(a2);
                            Rectangle b2 = Rectangle.Round(shadingPaths.OutlinePath.GetBounds());
                            if (rect == b2 || rect.Contains(b2))
                            {
                                return null;
                            }
                        }
                    }
                    brush = new SolidBrush(color);
                }
                if ((a.Orientation & PdfUtil.ItemFlags.EvenOddFill) == PdfUtil.ItemFlags.EvenOddFill)
                {
                    shadingPaths.OutlinePath.FillMode = System.Drawing.Drawing2D.FillMode.Alternate;
                }
                else
                {
                    shadingPaths.OutlinePath.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                }
                try
                {
                    // Multiply blending is done by hand, and only when a backdrop bitmap is
                    // supplied. Without one, or for any other blend mode, the path is filled
                    // normally.
                    if (d != null && a.Scheme.BlendMode == PDFBlendModes.Multiply)
                    {
                        RectangleF bounds = shadingPaths.OutlinePath.GetBounds();
                        RectangleF rectangleF = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                        // A negative origin is clamped to 0 and the size shrunk by the same amount,
                        // and an area past the right or bottom edge is trimmed, because
                        // Bitmap.Clone cannot read outside the source.
                        if (bounds.X < 0f)
                        {
                            rectangleF.X = 0f;
                            rectangleF.Width += bounds.X;
                        }
                        if (bounds.Y < 0f)
                        {
                            rectangleF.Y = 0f;
                            rectangleF.Height += bounds.Y;
                        }
                        if (rectangleF.Right > d.Width)
                        {
                            rectangleF.Width = d.Width - rectangleF.X;
                        }
                        if (rectangleF.Bottom > d.Height)
                        {
                            rectangleF.Height = d.Height - rectangleF.Y;
                        }
                        // Copies the backdrop patch under the path. A blank bitmap of the same
                        // size then receives the fill, and BlendOps.Multiply combines the two
                        // before the result is drawn back at the patch's origin.
                        Bitmap bitmap = d.Clone(rectangleF, d.PixelFormat);
                        Bitmap bitmap2 = new Bitmap(bitmap.Width, bitmap.Height);
                        System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                        // Moves the outline so it is drawn relative to the cloned patch. This
                        // changes shadingPaths.OutlinePath itself, so nothing later may rely on its old
                        // coordinates.
                        matrix.Translate(-rectangleF.X, -rectangleF.Y);
                        shadingPaths.OutlinePath.Transform(matrix);
                        using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap2))
                        {
                            graphics.FillPath(brush, shadingPaths.OutlinePath);
                        }
                        Bitmap image = BlendOps.Multiply(bitmap2, bitmap);
                        b.DrawImage(image, rectangleF.X, rectangleF.Y);
                        // All three temporary bitmaps are released once the result has been drawn.
                        PdfUtil.DisposeBitmap(ref bitmap2);
                        PdfUtil.DisposeBitmap(ref bitmap);
                        PdfUtil.DisposeBitmap(ref image);
                    }
                    else
                    {
                        b.FillPath(brush, shadingPaths.OutlinePath);
                    }
                }
                catch (OverflowException innerException)
                {
                    // A GDI+ overflow from extreme coordinates is reported to callers as a
                    // ParseException (003's ParseException takes no inner exception, so its message is kept).
                    throw new ParseException("Parsing Error: " + innerException.Message);
                }
                catch (Exception)
                {
                    // Any other exception is rethrown unchanged.
                    throw;
                }
                // Disposal happens only after a successful fill. The early return for the white
                // rectangle comes before any brush is created.
                brush.Dispose();
            }
        }
        // The stroke is handled on its own after the fill, so an item can be both filled and
        // stroked. In measure mode both sets of bounds end up in the same list.
        if ((a.Orientation & PdfUtil.ItemFlags.Stroke) == PdfUtil.ItemFlags.Stroke)
        {
            if (c)
            {
                list.AddRange(this.GetPathBounds(shadingPaths.FillPath));
            }
            else
            {
                // Line width is Weight times Scale times the mean of the start matrix's Width and
                // Height. For example, Weight 2, Scale 1.5 and both values 1 give a pen 3 wide.
                double num3 = a.Scheme.Weight * this.Scale * (a.StartMatrix.Width + a.StartMatrix.Height) / 2.0;
                Pen pen = new Pen(color2, (float)num3);
                // Cap codes 0, 1 and 2 map to flat, round and square caps. Any other value keeps
                // the Pen defaults.
                switch (a.Scheme.Cap)
                {
                case 0:
                    pen.StartCap = LineCap.Flat;
                    pen.EndCap = LineCap.Flat;
                    pen.DashCap = DashCap.Flat;
                    break;
                case 1:
                    pen.StartCap = LineCap.Round;
                    pen.DashCap = DashCap.Round;
                    pen.EndCap = LineCap.Round;
                    break;
                case 2:
                    pen.StartCap = LineCap.Square;
                    pen.EndCap = LineCap.Square;
                    pen.DashCap = DashCap.Flat;
                    break;
                }
                switch (a.Scheme.Join)
                {
                case 0:
                    // A Tolerance of -1.0 means no miter limit was given, so plain Miter is used.
                    // Otherwise the limit is scaled by the mean of the two scales; for example,
                    // Tolerance 10 with both scales at 2 gives 20.
                    if (a.Scheme.Tolerance != -1.0)
                    {
                        pen.LineJoin = LineJoin.MiterClipped;
                        pen.MiterLimit = (float)(a.Scheme.Tolerance * (this.ScaleX + this.ScaleY) / 2.0);
                    }
                    else
                    {
                        pen.LineJoin = LineJoin.Miter;
                    }
                    break;
                case 1:
                    pen.LineJoin = LineJoin.Round;
                    break;
                // Bevel joins also reset both end caps to flat, overriding the caps chosen above.
                case 2:
                    pen.LineJoin = LineJoin.Bevel;
                    pen.EndCap = LineCap.Flat;
                    pen.StartCap = LineCap.Flat;
                    break;
                }
                // The last element of DashPattern is the dash phase and the rest is the dash array. A
                // single element therefore means no dashes.
                if (a.Scheme.DashPattern != null && a.Scheme.DashPattern.Length > 1)
                {
                    pen.DashStyle = DashStyle.Custom;
                    float[] dashPattern = a.Scheme.DashPattern;
                    float[] array = new float[dashPattern.Length - 1];
                    // GDI+ dash lengths are multiples of pen width, so every entry is divided by
                    // the weight. Weights under 0.6 are replaced by 0.511 first, which also keeps
                    // the division away from zero.
                    float num4 = (float)a.Scheme.Weight;
                    if (num4 < 0.6f)
                    {
                        num4 = 0.511f;
                    }
                    // Example: DashPattern [3, 3, 0] with width 1 gives the pattern [3, 3] and offset 0.
                    for (int e = 0; e < array.Length; e++)
                    {
                        array[e] = dashPattern[e] / num4;
                    }
                    pen.DashOffset = (float)(dashPattern[dashPattern.Length - 1] / num4);
                    // A two-entry pattern starting with a zero-length dash gets its dash set to
                    // the gap length, so [0, 4] becomes [4, 4].
                    if (array[0] == 0f && array.Length == 2)
                    {
                        array[0] = array[1] * 1f;
                    }
                    // An odd-length pattern is written out twice so that dash and gap keep
                    // alternating. For example, [2, 1, 3] becomes [2, 1, 3, 2, 1, 3].
                    if (array.Length % 2 == 1)
                    {
                        float[] array2 = new float[array.Length * 2];
                        Array.Copy(array, 0, array2, 0, array.Length);
                        Array.Copy(array, 0, array2, array.Length, array.Length);
                        array = array2;
                    }
                    pen.DashPattern = array;
                }
                else
                {
                    // With no dash array the pen ends with DashStyle.Solid, which is set after the
                    // pattern assignment.
                    pen.DashPattern = new float[]
                    {
                        1.66E+07f,
                        0.0001f
                    };
                    pen.DashStyle = DashStyle.Solid;
                }
                try
                {
                    // Any failure while stroking is ignored, so that stroke is left undrawn, and
                    // the finally block always releases the pen.
                    b.DrawPath(pen, shadingPaths.FillPath);
                }
                catch
                {
                }
                finally
                {
                    pen.Dispose();
                }
            }
        }
        // Releases the paths built by PathConverter.BuildPath for this segment.
        shadingPaths.Dispose();
        if (c)
        {
            return list.ToArray();
        }
        return null;
    }

    /// <summary>
    /// Maps a rectangle given as text, or as an indirect reference to a stream that holds the text,
    /// into output coordinates. The text must hold at least four numbers. The result is [x, y,
    /// width, height], with the width and height only scaled by ScaleX and ScaleY.
    /// </summary>
    internal double[] ParseRectangle(string a)
    {
        int num;
        // When the value is a reference, the stream's bytes are read as text and trimmed, and that
        // text is parsed instead.
        bool flag = PdfUtil.TryParseReference(a, out num);
        if (flag)
        {
            string text = PdfUtil.BytesToString(this.Document.GetStreamByNumber(num).Data);
            text = text.Trim();
            a = text;
        }
        double[] array = PdfUtil.ParseDoubleArray(a);
        double num2 = array[0] - this.BoxLeft;
        double num3 = array[2] * this.ScaleX;
        double num4 = array[1] - this.BoxHeight;
        double num5 = array[3] * this.ScaleY;
        // In AutoSize mode the offset point is turned by Rotation2 inside a Width by Height box
        // through Matrix2.Rotate before being flipped.
        if (this.AutoSize)
        {
            Matrix2 translation = new Matrix2();
            translation[2, 0] = num2;
            translation[2, 1] = num4;
            Matrix2 rotated = translation.Rotate(this.Width, this.Height, this.Rotation2);
            num2 = rotated[2, 0];
            num4 = rotated[2, 1];
        }
        // Flips the vertical axis so y is measured from the top of the rotated page.
        num4 = this.RotatedHeight - num4;
        int angle = this.Rotation2;
        // Angles above 90 are shifted down by 360, so 180 becomes -180 and 270 becomes -90, before
        // the rotation offsets are taken.
        if (angle > 90)
        {
            angle -= 360;
        }
        double num7 = this.RotationOffsetX(angle, num3, num5);
        double num8 = this.RotationOffsetY(angle, num3, num5);
        // Final x and y are the offset point scaled by ScaleX or ScaleY, plus the rotation offset.
        // PageScale is added to y only.
        num2 = this.ScaleX * (num2 + this.OffsetX) + num7;
        double num9 = this.ScaleY * (num4 + this.OffsetY2) + num8 + this.PageScale;
        return new double[]
        {
            num2,
            num9,
            num3,
            num5
        };
    }

    /// <summary>
    /// Returns a display name for the font. Leading slashes are removed and each "#20" escape
    /// becomes a space. When hasCropBox is set, any subset tag up to the first '+' is also cut, so
    /// "ABCDEF+Arial" becomes "Arial".
    /// </summary>
    public string GetFontName(PdfFont a)
    {
        string text = a.FontName;
        if (text != null)
        {
            text = text.TrimStart(new char[]
            {
                '/'
            });
            text = text.Replace("#20", " ");
        }
        if (this.hasCropBox)
        {
            int length = (text != null) ? text.IndexOf('+') : -1;
            if (length != -1)
            {
                text = text.Substring(length + 1);
            }
        }
        // A cached entry for the cleaned name is returned when one exists. A null name never
        // reaches the cache.
        string text2 = null;
        if (text != null)
        {
            text2 = (string)this.FontNameCache[text];
        }
        if (text2 != null)
        {
            return text2;
        }
        // With hasCropBox set, the cleaned name itself is returned, without calling
        // GetFontFamilyName and without caching. That means a null FontName gives null.
        if (this.hasCropBox)
        {
            return text;
        }
        // Otherwise the font's family name is looked up and stored under the cleaned name, so
        // later calls for the same name are answered from FontNameCache.
        text2 = a.GetFontFamilyName();
        if (text != null)
        {
            this.FontNameCache[text] = text2;
        }
        return text2;
    }

    /// <summary>
    /// Wraps the resolved name as a CSS declaration, so "Arial" gives font-family:'Arial';.
    /// </summary>
    public string FontFamilyCss(PdfFont a)
    {
        return "font-family:'" + this.GetFontName(a) + "';";
    }

    /// <summary>
    /// IsSpaced adds underline and IsLocked adds line-through. With both set the result is
    /// "text-decoration:underline line-through", and with neither it is an empty string.
    /// </summary>
    public string TextDecorationCss(TextSegment a)
    {
        string decoration = "";
        if (a.IsSpaced)
        {
            decoration = "underline";
        }
        if (a.IsLocked)
        {
            decoration = decoration + " line-through";
        }
        if (decoration == null)
        {
            return decoration;
        }
        if (decoration.Length <= 0)
        {
            return decoration;
        }
        decoration = "text-decoration:" + decoration;
        return decoration;
    }

    /// <summary>
    /// Each WriteMode picks quality when it is 0 and speed for any other value. b controls text
    /// (ClearType versus 1-bit), c controls smoothing, and d controls image interpolation (bicubic
    /// versus nearest neighbour).
    /// </summary>
    public static void ApplyRenderingHints(System.Drawing.Graphics a, WriteMode b, WriteMode c, WriteMode d)
    {
        a.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
        a.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
        a.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
        a.TextRenderingHint = ((b == 0) ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.SingleBitPerPixel);
        a.SmoothingMode = ((c == 0) ? System.Drawing.Drawing2D.SmoothingMode.HighQuality : System.Drawing.Drawing2D.SmoothingMode.HighSpeed);
        a.InterpolationMode = ((d == 0) ? System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic : System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor);
    }

    /// <summary>
    /// Adds a to the stored progress, caps the total at b, and reports the new value. If the
    /// callback raises its flag, the work is stopped with CancelledException.
    /// </summary>
    internal void AdvancePosition(double a, double b)
    {
        this.cachedAngle += a;
        if (this.cachedAngle > b)
        {
            this.cachedAngle = b;
        }
        if (this.ProgressCallback != null)
        {
            bool flag = false;
            this.ProgressCallback(this.cachedAngle, ref flag);
            if (flag)
            {
                throw new CancelledException();
            }
        }
    }

    /// <summary>
    /// Sets progress to an absolute value, with no cap, and reports it in the same way as
    /// AdvancePosition.
    /// </summary>
    internal void SetPosition(double a)
    {
        this.cachedAngle = a;
        if (this.ProgressCallback != null)
        {
            bool flag = false;
            this.ProgressCallback(this.cachedAngle, ref flag);
            if (flag)
            {
                throw new CancelledException();
            }
        }
    }

    /// <summary>
    /// Reports the current progress without changing it. This gives long loops a point where a
    /// raised cancel flag can stop them.
    /// </summary>
    internal void CheckCancelled()
    {
        if (this.ProgressCallback != null)
        {
            bool flag = false;
            this.ProgressCallback(this.cachedAngle, ref flag);
            if (flag)
            {
                throw new CancelledException();
            }
        }
    }

    /// <summary>
    /// Builds the rule lists once: if Annotations2 and Gaps already exist, the call does nothing.
    /// Horizontal rules go to Annotations2 or Stamps and vertical rules to Gaps. Redactions is
    /// created empty here and is only sorted and deduplicated by this method. The parameter a is
    /// not read.
    /// </summary>
    protected void BuildBands(bool a, List<TextSegment> b)
    {
        if (this.Annotations2 != null && this.Gaps != null)
        {
            return;
        }
        // Half of the rotated page size, never below 1. These values decide which horizontal boxes
        // count as tall and which vertical boxes count as wide.
        double halfWidth = Math.Max(1.0, this.RotatedWidth / 2.0);
        double halfHeight = Math.Max(1.0, this.RotatedHeight / 2.0);
        this.Annotations2 = new List<BoundingBox>();
        this.Gaps = new List<BoundingBox>();
        this.Stamps = new List<BoundingBox>();
        this.Redactions = new List<BoundingBox>();
        for (int i = 0; i < b.Count; i++)
        {
            if (i % 200 == 0)
            {
                this.CheckCancelled();
            }
            TextSegment segment = b[i];
            // Only floating text segments are measured. Passing true with a null Graphics makes
            // RenderElementCore return bounds without painting anything.
            if (segment.IsText && segment.IsFloating)
            {
                System.Drawing.Graphics graphics = null;
                RectangleF[] array = this.RenderElementCore(ref segment, ref graphics, true, null);
                if (array != null)
                {
                    if (array.Length != 0)
                    {
                        // Segments drawn under a clip path are skipped when PdfUtil.CoveredPercent gives a
                        // value under 1.0 for their bounds against any clip path.
                        if (segment.Scheme.Paths.Count > 0)
                        {
                            bool flag = false;
                            BoundingBox unionBounds = PdfUtil.UnionBounds(array);
                            // Sizes under about 0.1 are raised to that minimum, so hairline bounds
                            // still have an area for the coverage test.
                            if (unionBounds.Height < 0.10000000149011612)
                            {
                                unionBounds.Height = 0.10000000149011612;
                            }
                            if (unionBounds.Width < 0.10000000149011612)
                            {
                                unionBounds.Width = 0.10000000149011612;
                            }
                            foreach (System.Drawing.Drawing2D.GraphicsPath graphicsPath in segment.Scheme.Paths)
                            {
                                if (PdfUtil.CoveredPercent(unionBounds.AsRectangleF, graphicsPath.GetBounds()) < 1.0)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            if (flag)
                            {
                                continue;
                            }
                        }
                        foreach (RectangleF rectangleF in array)
                        {
                            bool flag2 = false;
                            // In the six text-from-images modes, a box that lies wholly inside an
                            // image's bounds is ignored. The image bounds are first grown by 0.5
                            // on every side to allow for rounding.
                            if (this.FieldKind == ErrorCode2.TextFromImagesOnly || this.FieldKind == ErrorCode2.TextFromImagesAndVectorsOnly || this.FieldKind == ErrorCode2.TextFromImagesAndFonts || this.FieldKind == ErrorCode2.TextFromImagesAndRepairedFonts || this.FieldKind == ErrorCode2.TextFromImagesAndVectorsAndFonts || this.FieldKind == ErrorCode2.TextFromImagesAndVectorsAndRepairedFonts)
                            {
                                foreach (TextSegment other in b)
                                {
                                    if (other.ControlKind == Step.Image)
                                    {
                                        RectangleF rectangleF2 = this.GetBounds2(other, false).AsRectangleF;
                                        rectangleF2.Inflate(0.5f, 0.5f);
                                        if (rectangleF2.Contains(rectangleF))
                                        {
                                            flag2 = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!flag2)
                            {
                                BoundingBox box = new BoundingBox(rectangleF);
                                if (box.Height < 0.10000000149011612)
                                {
                                    box.Height = 0.10000000149011612;
                                }
                                if (box.Width < 0.10000000149011612)
                                {
                                    box.Width = 0.10000000149011612;
                                }
                                // Tag layout is [Order, fill colour, segment, false]. The merge
                                // passes below read indexes 1 and 2.
                                box.Tag = new object[]
                                {
                                    segment.Order,
                                    segment.Scheme.FillColor,
                                    segment,
                                    false
                                };
                                // A box counts as a rule in a direction only when it is longer
                                // than this tolerance. A box can be added to both the horizontal
                                // and the vertical lists.
                                double num2 = this.GetTolerance();
                                if (box.Width > num2)
                                {
                                    // Horizontal boxes shorter than half the rotated page height
                                    // go to Annotations2, and taller ones go to Stamps.
                                    if (box.Height < halfHeight)
                                    {
                                        this.Annotations2.Add(box);
                                    }
                                    else
                                    {
                                        this.Stamps.Add(box);
                                    }
                                }
                                // Vertical boxes are not collected when GroupMode is Fixed.
                                if (box.Height > num2 && this.GroupMode != Interpolation.Fixed)
                                {
                                    // A narrow vertical box is kept whole. A box at least half the
                                    // page wide is reduced to 1-unit strips at its left and right
                                    // edges, so only its sides act as vertical rules.
                                    if (box.Width < halfWidth)
                                    {
                                        this.Gaps.Add(box);
                                    }
                                    else
                                    {
                                        BoundingBox leftLine = new BoundingBox(box);
                                        leftLine.Width = 1.0;
                                        leftLine.Tag = new object[]
                                        {
                                            segment.Order,
                                            segment.Scheme.FillColor,
                                            segment,
                                            false
                                        };
                                        this.Gaps.Add(leftLine);
                                        BoundingBox rightLine = new BoundingBox(box);
                                        rightLine.Left = rightLine.Right - 1.0;
                                        rightLine.Width = 1.0;
                                        rightLine.Tag = new object[]
                                        {
                                            segment.Order,
                                            segment.Scheme.FillColor,
                                            segment,
                                            false
                                        };
                                        this.Gaps.Add(rightLine);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Prebuilt boxes from OpenMarkers and CloseMarkers join the lists before sorting, so they
        // take part in deduplication and merging.
        if (this.OpenMarkers != null)
        {
            this.Annotations2.AddRange(this.OpenMarkers);
        }
        if (this.CloseMarkers != null)
        {
            this.Gaps.AddRange(this.CloseMarkers);
        }
        this.CheckCancelled();
        double num3 = this.GetTolerance();
        if (this.Gaps != null)
        {
            // After sorting, an entry is removed when it spans from BoxLeft to the full rotated
            // width or is the same box as the next entry. Since removal does not advance j, runs
            // of duplicates shrink to one.
            this.Gaps.Sort(new BoxComparerNarrow());
            double y = this.RotatedWidth;
            int j = 0;
            while (j < this.Gaps.Count - 1)
            {
                BoundingBox box = this.Gaps[j];
                if ((box.Left <= BoxLeft && box.Right >= y) || this.Gaps[j].IsSameBox(this.Gaps[j + 1]))
                {
                    this.Gaps.RemoveAt(j);
                }
                else
                {
                    j++;
                }
            }
        }
        this.CheckCancelled();
        if (this.Redactions != null)
        {
            this.Redactions.Sort(new BoxComparerNarrow());
            double y2 = this.RotatedWidth;
            int k = 0;
            while (k < this.Redactions.Count - 1)
            {
                BoundingBox box = this.Redactions[k];
                if ((box.Left <= BoxLeft && box.Right >= y2) || this.Redactions[k].IsSameBox(this.Redactions[k + 1]))
                {
                    this.Redactions.RemoveAt(k);
                }
                else
                {
                    k++;
                }
            }
        }
        if (this.Annotations2 != null)
        {
            // The horizontal lists are deduplicated the same way, but they are checked against the
            // page height using Top and Bottom.
            this.Annotations2.Sort(new BoxComparerMedium());
            double y3 = this.RotatedHeight;
            int l = 0;
            while (l < this.Annotations2.Count - 1)
            {
                BoundingBox box = this.Annotations2[l];
                if ((box.Top <= BoxLeft && box.Bottom >= y3) || this.Annotations2[l].IsSameBox(this.Annotations2[l + 1]))
                {
                    this.Annotations2.RemoveAt(l);
                }
                else
                {
                    l++;
                }
            }
        }
        this.CheckCancelled();
        if (this.Stamps != null)
        {
            this.Stamps.Sort(new BoxComparerMedium());
            double y4 = this.RotatedHeight;
            int m = 0;
            while (m < this.Stamps.Count - 1)
            {
                BoundingBox box = this.Stamps[m];
                if ((box.Top <= BoxLeft && box.Bottom >= y4) || this.Stamps[m].IsSameBox(this.Stamps[m + 1]))
                {
                    this.Stamps.RemoveAt(m);
                }
                else
                {
                    m++;
                }
            }
        }
        // Joins vertical strips that share a Left and a width within 1 unit and whose ends meet
        // within 1 unit. They must also have the same fill colour, and neither segment may have
        // clip paths. For example, strips at y 0–10 and 10.5–20 become one at 0–20.
        if (this.Gaps != null)
        {
            this.Gaps.Sort(new BoxComparerNarrow());
            List<BoundingBox> list = new List<BoundingBox>();
            BoundingBox merged = null;
            foreach (BoundingBox line in this.Gaps)
            {
                if (merged == null)
                {
                    merged = line;
                }
                else
                {
                    TextSegment previousSegment = (TextSegment)((object[])merged.Tag)[2];
                    TextSegment currentSegment = (TextSegment)((object[])line.Tag)[2];
                    if (PdfUtil.CompareWithTolerance(merged.Left, line.Left, 1.0) == 0 && Math.Abs(merged.Bottom - line.Top) < 1.0 && PdfUtil.CompareWithTolerance(merged.Width, line.Width, 1.0) == 0 && (Color)((object[])merged.Tag)[1] == (Color)((object[])line.Tag)[1] && (previousSegment == null || previousSegment.Scheme.Paths.Count == 0) && (currentSegment == null || currentSegment.Scheme.Paths.Count == 0))
                    {
                        merged = merged.Merge(line, false);
                    }
                    else
                    {
                        list.Add(merged);
                        merged = line;
                    }
                }
            }
            if (merged != null)
            {
                list.Add(merged);
            }
            // Merged vertical rules shorter than 5 units are dropped.
            this.Gaps.Clear();
            foreach (BoundingBox line in list)
            {
                if (!(line.Height < 5.0))
                {
                    this.Gaps.Add(line);
                }
            }
            this.Gaps.Sort(new BoxComparerNarrow());
        }
        this.CheckCancelled();
        // Joins horizontal rules in the same way, using Top, height and Right meeting Left. Merged
        // rules narrower than the tolerance are then dropped.
        if (this.Annotations2 != null)
        {
            this.Annotations2.Sort(new BoxComparerMedium());
            List<BoundingBox> list2 = new List<BoundingBox>();
            BoundingBox merged = null;
            foreach (BoundingBox rule in this.Annotations2)
            {
                if (merged == null)
                {
                    merged = rule;
                }
                else
                {
                    TextSegment previousSegment = (TextSegment)((object[])merged.Tag)[2];
                    TextSegment currentSegment = (TextSegment)((object[])rule.Tag)[2];
                    if (PdfUtil.CompareWithTolerance(merged.Top, rule.Top, 1.0) == 0 && Math.Abs(merged.Right - rule.Left) < 1.0 && PdfUtil.CompareWithTolerance(merged.Height, rule.Height, 1.0) == 0 && (Color)((object[])merged.Tag)[1] == (Color)((object[])rule.Tag)[1] && (previousSegment == null || previousSegment.Scheme.Paths.Count == 0) && (currentSegment == null || currentSegment.Scheme.Paths.Count == 0))
                    {
                        merged = merged.Merge(rule, false);
                    }
                    else
                    {
                        list2.Add(merged);
                        merged = rule;
                    }
                }
            }
            if (merged != null)
            {
                list2.Add(merged);
            }
            this.Annotations2.Clear();
            foreach (BoundingBox rule in list2)
            {
                if (!(rule.Width < num3))
                {
                    this.Annotations2.Add(rule);
                }
            }
            this.Annotations2.Sort(new BoxComparerMedium());
        }
        this.CheckCancelled();
    }

    /// <summary>
    /// Measures every floating item in SecondaryItems and returns its bounds, each raised to at
    /// least 1 by 1. It does not apply the clip, image, deduplication or merge steps that
    /// BuildBands uses.
    /// </summary>
    internal List<BoundingBox> CollectSegments()
    {
        List<BoundingBox> list = new List<BoundingBox>();
        int i = 0;
        while (i < this.SecondaryItems.Count)
        {
            if (i % 200 == 0)
            {
                this.CheckCancelled();
            }
            TextSegment segment = this.SecondaryItems[i];
            if (segment.IsFloating)
            {
                System.Drawing.Graphics graphics = null;
                RectangleF[] array = this.RenderElementCore(ref segment, ref graphics, true, null);
                if (array != null)
                {
                    if (array.Length != 0)
                    {
                        foreach (RectangleF a in array)
                        {
                            BoundingBox box = new BoundingBox(a);
                            if (box.Height < 1.0)
                            {
                                box.Height = 1.0;
                            }
                            if (box.Width < 1.0)
                            {
                                box.Width = 1.0;
                            }
                            list.Add(box);
                        }
                    }
                }
            }
            i++;
        }
        this.CheckCancelled();
        return list;
    }

    /// <summary>
    /// Tolerance as a percentage of the rotated width. For example, a width of 600 with
    /// ToleranceRatio 1 gives 6.
    /// </summary>
    private double GetTolerance()
    {
        return this.RotatedWidth * this.ToleranceRatio / 100.0;
    }
}
