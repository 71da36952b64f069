/// <summary>
/// Wraps one MatrixCurveKind and exposes its fields as shape properties, with Dimensions read-only
/// from curve.PathData2. Duplicate gives the copy its own curve via Clone, and WriteTo delegates to
/// curve.WriteAlternate. WriteDelta writes a curve-to-curve difference when the other shape is also
/// a RectangleShape, and the other shape's full output otherwise.
/// </summary>
internal class RectangleShape : ShapeBase
{
    /// <summary>
    /// Holds all of the shape's state, so Duplicate must replace it for the two shapes not to share
    /// one curve.
    /// </summary>
    private MatrixCurveKind curve;
    public PdfCanvas Dimensions
    {
        get
        {
            return curve.PathData2;
        }
    }

    public AffineTransform Transform
    {
        get
        {
            return curve.Kind2;
        }

        set
        {
            curve.Kind2 = value;
        }
    }

    public float InnerWidth
    {
        get
        {
            return curve.ScaleX;
        }
    }

    public float InnerHeight
    {
        get
        {
            return curve.ScaleY;
        }
    }

    public float OuterWidth
    {
        get
        {
            return curve.OffsetX;
        }

        set
        {
            // Zero passes and only negative values throw, with ArgumentException rather than an
            // out-of-range type.
            if (value < 0f)
            {
                throw new System.ArgumentException();
            }

            curve.OffsetX = value;
        }
    }

    public float OuterHeight
    {
        get
        {
            return curve.OffsetY;
        }

        set
        {
            if (value < 0f)
            {
                throw new System.ArgumentException();
            }

            curve.OffsetY = value;
        }
    }

    internal float[] Coefficients
    {
        get
        {
            return curve.Matrix;
        }

        set
        {
            // Exactly six entries are required; any other length throws LoadException before
            // curve.Matrix changes.
            if (value.Length != 6)
            {
                throw new LoadException();
            }

            curve.Matrix = value;
        }
    }

    public RectangleShape(float width, float height)
    {
        if (width < 0f)
        {
            throw new System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 63285));
        }

        if (height < 0f)
        {
            throw new System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 59729));
        }

        curve = new MatrixCurveKind(width, height);
    }

    public override object Duplicate()
    {
        RectangleShape copy = MemberwiseClone() as RectangleShape;
        // Replaces the reference that MemberwiseClone copied, so the duplicate owns a separate
        // curve.
        copy.curve = curve.Clone() as MatrixCurveKind;
        return copy;
    }

    internal override void WriteTo(System.IO.MemoryStream stream, FileOptions options)
    {
        curve.WriteAlternate(stream, options);
    }

    internal override void WriteDelta(ShapeBase other, System.IO.MemoryStream stream, FileOptions options)
    {
        // Only two RectangleShapes can be diffed; for any other type, the full output of other is
        // written instead.
        if (other is RectangleShape)
        {
            curve.WriteAlternateDiff((other as RectangleShape).curve, stream, options);
        }
        else
        {
            other.WriteTo(stream, options);
        }
    }
}
