/*
 * Builds GDI+ brushes for a PDF shading dictionary. The constructor records anti-aliasing and the
 * colour space, storing the space's name in the dictionary under /MyAltColorSpace. The properties
 * parse /Coords, /Function, /Extend and /ShadingType lazily on first use. CreateBrush first gets
 * start and end colours by evaluating the functions at their domain ends. It then builds a linear
 * brush for axial shadings or a path gradient for radial ones. Only the axial case sets the two
 * side results held in the public fields ShadingPath and GradientBrush.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class ShadingBrushFactory
{
    /// <summary>
    /// Every lazy property reads this stream's dictionary, and the constructor adds an entry to it.
    /// </summary>
    private StreamObject shading;

    private PdfDocument document;

    /// <summary>
    /// Zero (Unknown) means the type has not been parsed yet.
    /// </summary>
    private ShadingKind shadingType;

    /// <summary>
    /// Null until Functions is first read, and set back to null when the shading has no /Function.
    /// </summary>
    private List<PdfFunction> functions;

    private bool antiAlias = false;

    private bool[] extend;

    /// <summary>
    /// Null until Coords is first read.
    /// </summary>
    private double[] coords = null;

    /// <summary>
    /// Set only for a /Separation colour space; GetEndColors tries it before the other conversions.
    /// </summary>
    private LabColorSpace labColorSpace = null;

    /// <summary>
    /// Set only for a /DeviceN colour space.
    /// </summary>
    private DeviceNColorSpace deviceNColorSpace = null;

    /// <summary>
    /// Set only by the axial case of CreateBrush. It is a brush with a hard colour step at the axis
    /// midpoint, spread over an axis stretched 9600 units at each end.
    /// </summary>
    public Brush GradientBrush;

    private const double FarDistance = 9600.0;

    /// <summary>
    /// Set only by the axial case: a band as long as the axis that reaches 9600 units to each side
    /// of it.
    /// </summary>
    public GraphicsPath ShadingPath;

    internal enum ShadingKind
    {
        Unknown = 0,
        FunctionBased = 1,
        Axial = 2,
        Radial = 3,
        FreeFormGouraud = 4,
        Lattice = 5,
        Coons = 6,
        TensorProduct = 7,
    }

    /// <summary>
    /// Parsed once from /Coords after any indirect reference is resolved. Axial shadings read four
    /// values (x0 y0 x1 y1) and radial ones six (x0 y0 r0 x1 y1 r1).
    /// </summary>
    public double[] Coords
    {
        get
        {
            if (coords == null)
            {
                string text = shading.Dictionary["/Coords"];
                text = document.ResolveIndirect(text);
                coords = PdfUtil.ParseDoubleArray(text);
            }
            return coords;
        }
    }

    /// <summary>
    /// Both flags default to false. /Extend is read from the first function's dictionary, not from
    /// the shading's. The outer brackets are cut off, the text is lowercased and runs of spaces are
    /// collapsed, then the first and second words are tested for "true". For example "[true false]"
    /// becomes "true false", which gives {true, false}.
    /// </summary>
    public bool[] Extend
    {
        get
        {
            if (extend == null)
            {
                extend = new bool[2];
                List<PdfFunction> list = Functions;
                if (list != null && Functions.Count > 0 && Functions[0].Dictionary["/Extend"] != null)
                {
                    string text = Functions[0].Dictionary["/Extend"];
                    text = text.Substring(1, text.Length - 2).Trim().ToLower();
                    while (text.IndexOf("  ") > -1)
                    {
                        text = text.Replace("  ", " ");
                    }
                    if (PdfUtil.StartsWithText(text, "true"))
                    {
                        extend[0] = true;
                    }
                    text = text.Substring(text.IndexOf(" ")).Trim();
                    if (PdfUtil.StartsWithText(text, "true"))
                    {
                        extend[1] = true;
                    }
                }
            }
            return extend;
        }
    }

    public bool AntiAlias
    {
        get
        {
            return antiAlias;
        }
    }

    /// <summary>
    /// Returns null when the shading has no /Function, and in that case every later call looks
    /// again. In the array form each entry yields one function: ints become object numbers and
    /// anything else is passed as text. A lone reference yields one function by number, and any
    /// other text goes to PdfFunction unchanged.
    /// </summary>
    public List<PdfFunction> Functions
    {
        get
        {
            if (functions == null)
            {
                functions = new List<PdfFunction>();
            }
            if (functions.Count == 0)
            {
                if (shading.Dictionary["/Function"] == null)
                {
                    functions = null;
                }
                else
                {
                    string text = shading.Dictionary["/Function"].Trim();
                    object[] array;
                    if (text[0] == '[' && text[text.Length - 1] == ']')
                    {
                        array = PdfUtil.ParseReferenceNumbers(text);
                    }
                    else
                    {
                        int num;
                        if (PdfUtil.TryParseReference(text, out num))
                        {
                            array = new object[]
                            {
                                num
                            };
                        }
                        else
                        {
                            array = new object[]
                            {
                                text
                            };
                        }
                    }
                    for (int i = 0; i < array.Length; i++)
                    {
                        object obj = array[i];
                        if (obj is int)
                        {
                            functions.Add(new PdfFunction((int)obj, document));
                        }
                        else
                        {
                            functions.Add(new PdfFunction((string)obj, document));
                        }
                    }
                }
            }
            return functions;
        }
    }

    /// <summary>
    /// Cached after the first read, unless /ShadingType parses to 0; in that case it is read again
    /// on every call.
    /// </summary>
    public ShadingKind ShadingType
    {
        get
        {
            if (shadingType == 0)
            {
                shadingType = (ShadingKind)PdfUtil.ParseInt(shading.Dictionary["/ShadingType"]);
            }
            return shadingType;
        }
    }

    /// <summary>
    /// Looks up the shading stream by object number and passes it to the main constructor.
    /// </summary>
    public ShadingBrushFactory(int objectNumber, ref PdfDocument pdfDocument) : this(pdfDocument.GetStreamByNumber(objectNumber), ref pdfDocument)
    {
    }

    public ShadingBrushFactory(StreamObject shadingObject, ref PdfDocument pdfDocument)
    {
        document = pdfDocument;
        shading = shadingObject;
        if (shading.Dictionary["/AntiAlias"] != null && PdfUtil.StartsWithText(shading.Dictionary["/AntiAlias"].ToLower(), "true"))
        {
            antiAlias = true;
        }
        // The resolved colour-space name is cached in the shading dictionary itself. A later
        // factory built on the same StreamObject finds it already set and does not call
        // GetColorSpaceName again.
        if (shading.Dictionary["/MyAltColorSpace"] == null && shading.Dictionary["/ColorSpace"] != null)
        {
            shading.Dictionary.Add("/MyAltColorSpace", pdfDocument.GetColorSpaceName(ref shading));
        }
        // A /Separation name selects labColorSpace and a /DeviceN name selects deviceNColorSpace.
        // Other spaces leave both null, and GetEndColors then uses the functions' own RGB
        // evaluation.
        if (PdfUtil.StartsWithText(shading.Dictionary["/MyAltColorSpace"], "/Separation"))
        {
            labColorSpace = new LabColorSpace(shading.Dictionary["/MyAltColorSpace"], pdfDocument);
        }
        else if (PdfUtil.StartsWithText(shading.Dictionary["/MyAltColorSpace"], "/DeviceN"))
        {
            deviceNColorSpace = new DeviceNColorSpace(shading.Dictionary["/MyAltColorSpace"], pdfDocument);
        }
    }

    /// <summary>
    /// Returns null for function-based shadings and for radial ones whose two radii are both zero.
    /// Shading types other than axial, radial and function-based give a black brush. Without a
    /// function the colours default to white at the start and black at the end, and alpha replaces
    /// the alpha of both colours. Coordinates are mapped like path points: apply the matrix,
    /// subtract the offset, flip Y against height, then scale.
    /// </summary>
    public Brush CreateBrush(Matrix2 matrix, double scaleX, double scaleY, double height, double offsetX, double offsetY, int alpha)
    {
        Brush result = null;
        Color endColor = Color.Black;
        Color startColor = Color.White;
        if (Functions != null)
        {
            GetEndColors(Functions, out startColor, out endColor);
        }
        startColor = Color.FromArgb(alpha, startColor.R, startColor.G, startColor.B);
        endColor = Color.FromArgb(alpha, endColor.R, endColor.G, endColor.B);
        switch (ShadingType)
        {
            case ShadingKind.Axial:
                PointD[] points = new PointD[]
                {
                    new PointD(Coords[0], Coords[1]),
                    new PointD(Coords[2], Coords[3])
                };
                // The angle is the axis direction turned by 180 degrees, minus the matrix
                // rotation. For an axis from (0,0) to (10,0) and an unrotated matrix, atan2 gives
                // 0 and the angle is −180.
                double angle = PdfUtil.ToDegrees(Math.Atan2(points[1].Y - points[0].Y, points[1].X - points[0].X) - 3.1415926535897931);
                angle -= matrix.Angle;
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = matrix.Transform(points[i]);
                    points[i] = new PointD((points[i].X - offsetX) * scaleX, (height - (points[i].Y - offsetY)) * scaleY);
                }
                // The brush that is returned runs between the axis ends rounded to two decimals,
                // as a plain two-colour blend.
                PointF startPoint = new PointF((float)Math.Round(points[0].X, 2), (float)Math.Round(points[0].Y, 2));
                PointF endPoint = new PointF((float)Math.Round(points[1].X, 2), (float)Math.Round(points[1].Y, 2));
                float minWidth = 0.016f;
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush(startPoint, endPoint, startColor, endColor);
                // corner1 and corner3 are the start point moved 9600 units in opposite directions,
                // 90 degrees from the angle. corner2 and corner4 are those points shifted by the
                // axis vector, so ShadingPath is the strip the axis sweeps across.
                angle += 90.0;
                PointD corner1 = new PointD(points[0].X * 1.0, points[0].Y * 1.0);
                corner1.X -= 9600.0 * PdfUtil.CosDegrees(angle);
                corner1.Y -= 9600.0 * PdfUtil.SinDegrees(angle);
                PointD corner2 = new PointD(corner1.X * 1.0, corner1.Y * 1.0);
                corner2.X += points[1].X - points[0].X;
                corner2.Y += points[1].Y - points[0].Y;
                angle -= 90.0;
                angle *= -1.0;
                PointD corner3 = new PointD(points[0].X * 1.0, points[0].Y * 1.0);
                corner3.X += 9600.0 * PdfUtil.SinDegrees(angle);
                corner3.Y += 9600.0 * PdfUtil.CosDegrees(angle);
                PointD corner4 = new PointD(corner3.X * 1.0, corner3.Y * 1.0);
                corner4.X += points[1].X - points[0].X;
                corner4.Y += points[1].Y - points[0].Y;
                ShadingPath = new GraphicsPath();
                ShadingPath.AddLine(corner1.ToPointF(), corner2.ToPointF());
                ShadingPath.AddLine(corner2.ToPointF(), corner4.ToPointF());
                ShadingPath.AddLine(corner4.ToPointF(), corner3.ToPointF());
                ShadingPath.AddLine(corner3.ToPointF(), corner1.ToPointF());
                ShadingPath.CloseFigure();
                // The factors jump from 0 to 1 between positions just below and just above 0.5.
                // GradientBrush therefore shows the start colour on one half and the end colour on
                // the other, with no ramp.
                Blend blend = new Blend();
                float[] positions = new float[]
                {
                    0f,
                    0.49999991f,
                    0.50000012f,
                    1f
                };
                float[] factors = new float[]
                {
                    0f,
                    0f,
                    1f,
                    1f
                };
                blend.Factors = factors;
                blend.Positions = positions;
                // The two axis ends are pushed 9600 units outward by equal and opposite amounts.
                // That keeps their midpoint, and so the colour step, at the midpoint of the
                // original axis.
                angle *= -1.0;
                angle += 90.0;
                points[0].X -= 9600.0 * PdfUtil.SinDegrees(angle);
                points[0].Y += 9600.0 * PdfUtil.CosDegrees(angle);
                angle -= 90.0;
                angle *= -1.0;
                points[1].X += 9600.0 * PdfUtil.CosDegrees(angle);
                points[1].Y -= 9600.0 * PdfUtil.SinDegrees(angle);
                // Keeps the X values of the stretched ends at least 0.016 apart by moving the end
                // point away from the start.
                if (Math.Abs(points[0].X - points[1].X) < minWidth)
                {
                    points[1].X += ((points[1].X > points[0].X) ? minWidth : (-minWidth));
                }
                GradientBrush = new LinearGradientBrush(points[0].ToPointF(), points[1].ToPointF(), startColor, endColor)
                {
                    Blend = blend
                };
                // The plain brush is returned, and GradientBrush and ShadingPath are left for the
                // caller to read.
                result = linearGradientBrush;
                break;
            case ShadingKind.Radial:
                {
                    // The larger circle gives the square that bounds the ellipse. When the ending
                    // circle is the larger or equal one and the start radius is positive, focus is
                    // r0 / r1. For r0 = 5 and r1 = 20 the focus is 0.25.
                    if (Coords[2] == 0.0 && Coords[5] == 0.0)
                    {
                        return null;
                    }
                    double focus = 0.0;
                    PointD[] bounds;
                    if (Coords[2] > Coords[5])
                    {
                        bounds = new PointD[]
                        {
                            new PointD(Coords[0] - Coords[2], Coords[1] - Coords[2]),
                            new PointD(Coords[0] + Coords[2], Coords[1] + Coords[2])
                        };
                    }
                    else
                    {
                        bounds = new PointD[]
                        {
                            new PointD(Coords[3] - Coords[5], Coords[4] - Coords[5]),
                            new PointD(Coords[3] + Coords[5], Coords[4] + Coords[5])
                        };
                        if (Coords[2] > 0.0)
                        {
                            focus = Coords[2] / Coords[5];
                        }
                    }
                    // Only two opposite corners are mapped, so the ellipse stays axis-aligned in
                    // device space.
                    for (int i = 0; i < bounds.Length; i++)
                    {
                        bounds[i] = matrix.Transform(bounds[i]);
                        bounds[i] = new PointD((bounds[i].X - offsetX) * scaleX, (height - (bounds[i].Y - offsetY)) * scaleY);
                    }
                    // The second corner is moved away from the first where needed, so the width
                    // and the height are each at least 0.015.
                    float minSize = 0.015f;
                    if (Math.Abs(bounds[0].X - bounds[1].X) < minSize)
                    {
                        bounds[1].X += ((bounds[1].X > bounds[0].X) ? minSize : (-minSize));
                    }
                    if (Math.Abs(bounds[0].Y - bounds[1].Y) < minSize)
                    {
                        bounds[1].Y += ((bounds[1].Y > bounds[0].Y) ? minSize : (-minSize));
                    }
                    GraphicsPath graphicsPath = new GraphicsPath();
                    graphicsPath.AddEllipse(new RectangleF((float)bounds[0].X, (float)bounds[0].Y, (float)(bounds[1].X - bounds[0].X), (float)(bounds[1].Y - bounds[0].Y)));
                    PathGradientBrush pathGradientBrush = new PathGradientBrush(graphicsPath);
                    // The centre is the middle of the bounds, so the centre colour sits at the
                    // larger circle's centre rather than the start circle's.
                    pathGradientBrush.CenterPoint = new PointF((float)(bounds[0].X + (bounds[1].X - bounds[0].X) / 2.0), (float)(bounds[0].Y + (bounds[1].Y - bounds[0].Y) / 2.0));
                    pathGradientBrush.CenterColor = startColor;
                    pathGradientBrush.SurroundColors = new Color[]
                    {
                        endColor
                    };
                    // FocusScales shrinks the region filled with the centre colour to the ratio of
                    // the radii in both directions.
                    if (focus > 0.0)
                    {
                        pathGradientBrush.FocusScales = new PointF((float)focus, (float)focus);
                    }
                    return pathGradientBrush;
                }
            case ShadingKind.FunctionBased:
                break;
            default:
                result = Brushes.Black;
                break;
        }
        return result;
    }

    /// <summary>
    /// Evaluates the functions at the low and high ends of their domains to get opaque start and
    /// end colours. With one function, a Separation or DeviceN space converts its outputs.
    /// Otherwise a one-input function is evaluated straight to RGB, and a multi-input function gets
    /// the lower bounds and then the upper bounds of every input pair. With several functions, each
    /// function supplies its first output as one component.
    /// </summary>
    private void GetEndColors(List<PdfFunction> list, out Color startColor, out Color endColor)
    {
        int[] endRgb = null;
        int[] startRgb = null;
        if (list.Count == 1)
        {
            PdfFunction function = list[0];
            if (labColorSpace != null)
            {
                double[] startValues = function.Evaluate(function.Domain[0]);
                double[] endValues = function.Evaluate(function.Domain[1]);
                startRgb = labColorSpace.EvaluateRgb(startValues[0]);
                endRgb = labColorSpace.EvaluateRgb(endValues[0]);
            }
            else if (deviceNColorSpace != null)
            {
                byte[] startBytes = deviceNColorSpace.ConvertToRgb(function.Evaluate(function.Domain[0]));
                byte[] endBytes = deviceNColorSpace.ConvertToRgb(function.Evaluate(function.Domain[1]));
                startRgb = Array.ConvertAll<byte, int>(startBytes, new Converter<byte, int>(Convert.ToInt32));
                endRgb = Array.ConvertAll<byte, int>(endBytes, new Converter<byte, int>(Convert.ToInt32));
            }
            else if (function.Domain.Length == 2)
            {
                startRgb = function.EvaluateRgb(function.Domain[0]);
                endRgb = function.EvaluateRgb(function.Domain[1]);
            }
            else
            {
                // Domain holds one min/max pair per input. For example Domain [0 1 0 2] gives
                // start inputs {0, 0} and end inputs {1, 2}.
                double[] startInputs = new double[function.Domain.Length / 2];
                double[] endInputs = new double[function.Domain.Length / 2];
                for (int i = 0; i < function.Domain.Length / 2; i++)
                {
                    startInputs[i] = function.Domain[2 * i];
                    endInputs[i] = function.Domain[2 * i + 1];
                }
                startRgb = function.EvaluateRgb(startInputs);
                endRgb = function.EvaluateRgb(endInputs);
            }
        }
        else if (labColorSpace != null)
        {
            double[] startValues = new double[list.Count];
            double[] endValues = new double[list.Count];
            for (int j = 0; j < list.Count; j++)
            {
                startValues[j] = list[j].Evaluate(list[j].Domain[0])[0];
                endValues[j] = list[j].Evaluate(list[j].Domain[1])[0];
            }
            // With the Separation space only the first function's value is converted.
            startRgb = labColorSpace.EvaluateRgb(startValues[0]);
            endRgb = labColorSpace.EvaluateRgb(endValues[0]);
        }
        else if (deviceNColorSpace != null)
        {
            double[] startValues = new double[list.Count];
            double[] endValues = new double[list.Count];
            for (int j = 0; j < list.Count; j++)
            {
                startValues[j] = list[j].Evaluate(list[j].Domain[0])[0];
                endValues[j] = list[j].Evaluate(list[j].Domain[1])[0];
            }
            byte[] startBytes = deviceNColorSpace.ConvertToRgb(startValues);
            byte[] endBytes = deviceNColorSpace.ConvertToRgb(endValues);
            startRgb = Array.ConvertAll<byte, int>(startBytes, new Converter<byte, int>(Convert.ToInt32));
            endRgb = Array.ConvertAll<byte, int>(endBytes, new Converter<byte, int>(Convert.ToInt32));
        }
        else
        {
            startRgb = new int[list.Count];
            endRgb = new int[list.Count];
            for (int j = 0; j < list.Count; j++)
            {
                startRgb[j] = list[j].EvaluateRgb(list[j].Domain[0])[0];
                endRgb[j] = list[j].EvaluateRgb(list[j].Domain[1])[0];
            }
        }
        // Four components are read as CMYK and converted through the document's CmykConverter. Any
        // other count uses the first three as R, G and B, and Color.FromArgb throws for a value
        // outside 0 to 255.
        if (startRgb.Length == 4 && endRgb.Length == 4)
        {
            byte[] rgb = document.CmykConverter.ConvertPixel((byte)startRgb[0], (byte)startRgb[1], (byte)startRgb[2], (byte)startRgb[3]);
            startColor = Color.FromArgb(255, rgb[0], rgb[1], rgb[2]);
            rgb = document.CmykConverter.ConvertPixel((byte)endRgb[0], (byte)endRgb[1], (byte)endRgb[2], (byte)endRgb[3]);
            endColor = Color.FromArgb(255, rgb[0], rgb[1], rgb[2]);
            return;
        }
        startColor = Color.FromArgb(255, startRgb[0], startRgb[1], startRgb[2]);
        endColor = Color.FromArgb(255, endRgb[0], endRgb[1], endRgb[2]);
    }
}
