/*
 * Builds a pattern-based color setting. It owns a PdfCanvas and a pattern PdfStream that both take
 * one MemoryStream, and a pattern dictionary whose entries follow the properties. The setters for
 * Kind2, ScaleX, ScaleY, OffsetX, OffsetY and Matrix each store the value and rewrite the matching
 * entry. WriteNormal and WriteAlternate register the pattern and a color-space array with
 * FileOptions, then pass the stream to stroke or fill operators. The Diff variants compare against
 * a previous setting to choose what to emit.
 */
using System;
using System.IO;

internal class Pen2 : MatrixCurveKindBase
{
    private ColorModel color;
    private readonly PdfCanvas canvas;
    private readonly FileOptions options;
    private readonly MemoryStream content;
    private readonly PdfStream pattern;
    private readonly CapStyle mode;
    private AffineTransform kind2;
    private float scaleX;
    private float scaleY;
    private float offsetX;
    private float offsetY;
    private float[] matrix;
    private string patternName;

    /// <summary>
    /// The count comes from the current color's space, so it changes when Color is replaced.
    /// </summary>
    public override int Count =>
        color.Space.Count;

    public ColorModel Color
    {
        get
        {
            return color;
        }
        set
        {
            // The new color's space name and components are what the next Write call emits.
            color = value;
        }
    }

    public PdfCanvas Stroke =>
        canvas;

    public override CapStyle Mode =>
        mode;

    public override AffineTransform Kind2
    {
        get
        {
            return kind2;
        }
        set
        {
            kind2 = value;
            pattern.Dictionary.Set(ResourceStrings.DecodeString(" ", 58925), new PdfNumber((int)kind2));
        }
    }

    public override float ScaleX
    {
        get
        {
            return scaleX;
        }
        set
        {
            scaleX = value;
            // The box is rebuilt from both fields in the order 0, 0, scaleY, scaleX. With the
            // constructor's width 100 and height 50, it is [0, 0, 100, 50].
            PdfArray bbox = new PdfArray();
            bbox.Add(new PdfNumber(0.0));
            bbox.Add(new PdfNumber(0.0));
            bbox.Add(new PdfNumber(scaleY));
            bbox.Add(new PdfNumber(scaleX));
            pattern.Dictionary.Set(ResourceStrings.DecodeString(" ", 59415), bbox);
        }
    }

    public override float ScaleY
    {
        get
        {
            return scaleY;
        }
        set
        {
            scaleY = value;
            PdfArray bbox = new PdfArray();
            bbox.Add(new PdfNumber(0.0));
            bbox.Add(new PdfNumber(0.0));
            bbox.Add(new PdfNumber(scaleY));
            bbox.Add(new PdfNumber(scaleX));
            pattern.Dictionary.Set(ResourceStrings.DecodeString(" ", 61108), bbox);
        }
    }

    public override float OffsetX
    {
        get
        {
            return offsetX;
        }
        set
        {
            offsetX = value;
            pattern.Dictionary.Set(ResourceStrings.DecodeString(" ", 58634), new PdfNumber(offsetX));
        }
    }

    public override float OffsetY
    {
        get
        {
            return offsetY;
        }
        set
        {
            offsetY = value;
            pattern.Dictionary.Set(ResourceStrings.DecodeString(" ", 63668), new PdfNumber(offsetY));
        }
    }

    public override float[] Matrix
    {
        get
        {
            return matrix;
        }
        set
        {
            // Exactly six numbers are required, and any other length throws LoadException before
            // any field or entry changes.
            if (value.Length != 6)
            {
                throw new LoadException();
            }
            // The array is stored by reference and the getter returns it as is, so later edits to
            // its elements do not reach the dictionary until Matrix is assigned again.
            matrix = value;
            PdfArray array = new PdfArray();
            int i = 0;
            while (true)
            {
                if (i < 6)
                {
                    array.Add(new PdfNumber(matrix[i]));
                    i++;
                    continue;
                }
                break;
            }
            pattern.Dictionary.Set(ResourceStrings.DecodeString(" ", 57481), array);
        }
    }

    public Pen2(float width, float height)
    {
        // The same MemoryStream is given to both the canvas and the pattern stream.
        content = new MemoryStream();
        options = new FileOptions();
        canvas = new PdfCanvas(content, options, width, height);
        pattern = new PdfStream(new PdfDictionary2(), content);
        mode = CapStyle.Uncolored;
        kind2 = AffineTransform.ConstantSpacing;
        // The scales take the dimensions swapped (scaleX from height, scaleY from width), while
        // the offsets take width and height as given.
        scaleX = height;
        scaleY = width;
        // Identity matrix: no scaling, rotation or translation.
        matrix = new float[6]
        {
                1f,
                0f,
                0f,
                1f,
                0f,
                0f
        };
        offsetX = width;
        offsetY = height;
        color = new RgbColor(0, 0, 0);
        PdfDictionary2 dictionary = pattern.Dictionary;
        dictionary.Set(ResourceStrings.DecodeString(" ", 58692), new PdfName(Name));
        dictionary.Set(ResourceStrings.DecodeString(" ", 59914), new PdfNumber(1.0));
        dictionary.Set(ResourceStrings.DecodeString(" ", 61717), new PdfNumber((int)mode));
        dictionary.Set(ResourceStrings.DecodeString(" ", 59041), new PdfNumber((int)kind2));
        PdfArray bbox = new PdfArray();
        bbox.Add(new PdfNumber(0.0));
        bbox.Add(new PdfNumber(0.0));
        bbox.Add(new PdfNumber(scaleY));
        bbox.Add(new PdfNumber(scaleX));
        dictionary.Set(ResourceStrings.DecodeString(" ", 63618), bbox);
        dictionary.Set(ResourceStrings.DecodeString(" ", 62575), new PdfNumber(offsetX));
        dictionary.Set(ResourceStrings.DecodeString(" ", 61820), new PdfNumber(offsetY));
        dictionary.Set(ResourceStrings.DecodeString(" ", 63569), options.Root);
        PdfArray matrixArray = new PdfArray();
        int num = 0;
        while (true)
        {
            if (num < 6)
            {
                matrixArray.Add(new PdfNumber(matrix[num]));
                num++;
                continue;
            }
            break;
        }
        dictionary.Set(ResourceStrings.DecodeString(" ", 60239), matrixArray);
        // Starts empty so the Diff methods can compare names before this instance has been
        // written.
        patternName = "";
    }

    public override object Clone()
    {
        // MemberwiseClone copies the readonly canvas, stream, pattern and options references as
        // they are; only color is cloned here.
        Pen2 obj = MemberwiseClone() as Pen2;
        obj.color = (color.Clone() as ColorModel);
        obj.canvas.Resources.Root.CopyFrom(canvas.Resources.Root);
        // Reads the whole content stream from position 0 and writes those bytes at position 0 of
        // the clone's canvas stream, leaving both positions at the end.
        byte[] array = new byte[(int)canvas.ContentStream.Length];
        canvas.ContentStream.Position = (0L);
        canvas.ContentStream.Read(array, 0, array.Length);
        obj.canvas.ContentStream.Position = (0L);
        obj.canvas.ContentStream.Write(array, 0, array.Length);
        return obj;
    }

    internal override void WriteAlternate(MemoryStream stream, FileOptions fileOptions)
    {
        // Resolving registers the pattern with fileOptions and keeps the returned name, which the
        // Diff methods compare later.
        patternName = fileOptions.Resolve(ResourceKind.Pattern, pattern);
        // The color-space array pairs this setting's Name with the name of the underlying color's
        // space.
        PdfArray colorSpace = new PdfArray();
        colorSpace.Add(new PdfName(Name));
        colorSpace.Add(new PdfName(color.Space.Name));
        new SetFillColorSpace(fileOptions.Resolve(ResourceKind.ColorSpace, colorSpace)).DecodeFromStream(stream);
        new SetFillColorNamed(color.GetComponents(), patternName).DecodeFromStream(stream);
    }

    internal override void WriteNormal(MemoryStream stream, FileOptions fileOptions)
    {
        patternName = fileOptions.Resolve(ResourceKind.Pattern, pattern);
        PdfArray colorSpace = new PdfArray();
        colorSpace.Add(new PdfName(Name));
        colorSpace.Add(new PdfName(color.Space.Name));
        new SetStrokeColorSpace(fileOptions.Resolve(ResourceKind.ColorSpace, colorSpace)).DecodeFromStream(stream);
        new SetStrokeColorNamed(color.GetComponents(), patternName).DecodeFromStream(stream);
    }

    internal override bool WriteAlternateDiff(CurveKind previous, MemoryStream stream, FileOptions fileOptions)
    {
        // Steps in order. If previous is not a Pen2, previous is written in full and true is
        // returned. If the pattern names differ, previous is written in full and false is
        // returned. If the colors differ, only a fill color with previous's components and pattern
        // name is emitted and true is returned. Otherwise nothing is written and false is
        // returned. A null previous throws.
        patternName = fileOptions.Resolve(ResourceKind.Pattern, pattern);
        Pen2 other = previous as Pen2;
        if (other == null)
        {
            previous.WriteAlternate(stream, fileOptions);
            return true;
        }
        if (!patternName.Equals(other.patternName))
        {
            previous.WriteAlternate(stream, fileOptions);
            return false;
        }
        if (!color.Equals(other.color))
        {
            new SetFillColorNamed(other.color.GetComponents(), other.patternName).DecodeFromStream(stream);
            return true;
        }
        return false;
    }

    internal override bool WriteNormalDiff(CurveKind previous, MemoryStream stream, FileOptions fileOptions)
    {
        // Same decision order as WriteAlternateDiff, but with the stroke operators in place of the
        // fill ones.
        patternName = fileOptions.Resolve(ResourceKind.Pattern, pattern);
        Pen2 other = previous as Pen2;
        if (other == null)
        {
            previous.WriteNormal(stream, fileOptions);
            return true;
        }
        if (!patternName.Equals(other.patternName))
        {
            previous.WriteNormal(stream, fileOptions);
            return false;
        }
        if (!color.Equals(other.color))
        {
            new SetStrokeColorNamed(other.color.GetComponents(), other.patternName).DecodeFromStream(stream);
            return true;
        }
        return false;
    }
}
