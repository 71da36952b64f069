/// <summary>
/// Wraps a single Pen2 and exposes its fields as shape properties, checking some values before they
/// reach it. Duplicate gives the copy its own Pen2 from pen.Clone(). WriteTo leaves serialization
/// entirely to pen.WriteAlternate. WriteDelta asks pen to write only its difference from another
/// PathShape's pen, and writes the other shape's full output for any other ShapeBase.
/// </summary>
internal class PathShape : ShapeBase
{
    /// <summary>
    /// Holds all of the shape's state, since every property reads or writes through it, so a copy
    /// must not share it.
    /// </summary>
    private Pen2 pen;
    public ColorModel Stroke
    {
        get
        {
            return pen.Color;
        }

        set
        {
            // Null is rejected before pen is touched, so this setter never stores a null color.
            if (value == null)
            {
                throw new System.NullReferenceException();
            }

            pen.Color = value;
        }
    }

    public PdfCanvas Extent
    {
        get
        {
            return pen.Stroke;
        }
    }

    public AffineTransform Transform
    {
        get
        {
            return pen.Kind2;
        }

        set
        {
            pen.Kind2 = value;
        }
    }

    public float InnerWidth
    {
        get
        {
            return pen.ScaleX;
        }
    }

    public float InnerHeight
    {
        get
        {
            return pen.ScaleY;
        }
    }

    public float OuterWidth
    {
        get
        {
            return pen.OffsetX;
        }

        set
        {
            // Only strictly positive values pass; both 0f and -2.5f throw.
            if (value <= 0f)
            {
                throw new System.ArgumentOutOfRangeException();
            }

            pen.OffsetX = value;
        }
    }

    public float OuterHeight
    {
        get
        {
            return pen.OffsetY;
        }

        set
        {
            if (value <= 0f)
            {
                throw new System.ArgumentOutOfRangeException();
            }

            pen.OffsetY = value;
        }
    }

    internal float[] Coefficients
    {
        get
        {
            return pen.Matrix;
        }

        set
        {
            // Exactly six entries are required; a four-element array throws LoadException and
            // pen.Matrix is left unchanged.
            if (value.Length != 6)
            {
                throw new LoadException();
            }

            pen.Matrix = value;
        }
    }

    public PathShape(float width, float height)
    {
        // Negative sizes throw, while a size of zero is allowed.
        if (width < 0f)
        {
            throw new System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 63591));
        }

        if (height < 0f)
        {
            throw new System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 60247));
        }

        pen = new Pen2(width, height);
    }

    public override object Duplicate()
    {
        PathShape copy = MemberwiseClone() as PathShape;
        // MemberwiseClone copied only the pen reference, and replacing it here keeps edits on the
        // copy from reaching the original.
        copy.pen = pen.Clone() as Pen2;
        return copy;
    }

    internal override void WriteTo(System.IO.MemoryStream stream, FileOptions options)
    {
        pen.WriteAlternate(stream, options);
    }

    internal override void WriteDelta(ShapeBase other, System.IO.MemoryStream stream, FileOptions options)
    {
        if (other is PathShape)
        {
            pen.WriteAlternateDiff((other as PathShape).pen, stream, options);
        }
        else
        {
            other.WriteTo(stream, options);
        }
    }
}
