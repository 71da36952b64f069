/*
 * Represents a pattern whose content is drawn through a PdfCanvas and stored in a PdfStream with a
 * pattern dictionary. The constructor points the canvas and the pattern stream at the same
 * MemoryStream and FileOptions. Whatever is drawn on PathData2 therefore becomes the pattern
 * content and its resources. Each property setter updates its field and rewrites the matching
 * dictionary entry at once, keeping the two in step. The write methods register the stream with a
 * caller's FileOptions and emit operators naming it; Clone rebuilds a new instance and copies
 * settings, resources and content.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Internal. Do not use!
/// 
/// 
/// </summary>
internal class MatrixCurveKind : MatrixCurveKindBase
{
    private readonly PdfCanvas canvas;
    private readonly FileOptions resources;
    /// <summary>
    /// Shared by canvas and patternStream, so canvas output is the pattern stream's data.
    /// </summary>
    private readonly MemoryStream contentStream;
    private readonly PdfStream patternStream;
    /// <summary>
    /// Fixed to NoTiling in the constructor with no setter, so Mode and the TilingType entry never
    /// change; Clone relies on the new instance's constructor for it.
    /// </summary>
    private readonly CapStyle tilingMode;
    private AffineTransform background;
    private float height;
    private float width;
    private float xStep;
    private float yStep;
    private float[] matrix;
    /// <summary>
    /// Name from the last Resolve call; it is empty until a write method runs, and the Diff methods
    /// compare it between instances.
    /// </summary>
    private string resourceName;

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override int Count
    {
        get
        {
            // Zero components, which matches the empty component array passed to the color
            // operators.
            return 0;
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public PdfCanvas PathData2
    {
        get
        {
            return this.canvas;
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override PatternPaintKind Kind
    {
        get
        {
            return PatternPaintKind.Additional;
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override CapStyle Mode
    {
        get
        {
            return this.tilingMode;
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override AffineTransform Kind2
    {
        get
        {
            return this.background;
        }
        set
        {
            this.background = value;
            // The enum is stored in the dictionary as its integer value.
            this.patternStream.Dictionary.Set("Background", new PdfNumber((int)this.background));
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override float ScaleX
    {
        get
        {
            // ScaleX reads and writes the height field, while ScaleY uses width.
            return this.height;
        }
        set
        {
            this.height = value;
            // BBox is rebuilt from both current fields on every set. With width 100, setting
            // ScaleX to 50 gives [0 0 100 50].
            PdfArray BBox = new PdfArray();
            BBox.Add(new PdfNumber(0d));
            BBox.Add(new PdfNumber(0d));
            BBox.Add(new PdfNumber(this.width));
            BBox.Add(new PdfNumber(this.height));
            this.patternStream.Dictionary.Set("BBox", BBox);
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override float ScaleY
    {
        get
        {
            return this.width;
        }
        set
        {
            this.width = value;
            PdfArray BBox = new PdfArray();
            BBox.Add(new PdfNumber(0d));
            BBox.Add(new PdfNumber(0d));
            BBox.Add(new PdfNumber(this.width));
            BBox.Add(new PdfNumber(this.height));
            this.patternStream.Dictionary.Set("BBox", BBox);
        }
    }

    public override float OffsetX
    {
        get
        {
            return this.xStep;
        }
        set
        {
            this.xStep = value;
            // XStep always mirrors the field; YStep is handled the same way below.
            this.patternStream.Dictionary.Set("XStep", new PdfNumber(this.xStep));
        }
    }

    public override float OffsetY
    {
        get
        {
            return this.yStep;
        }
        set
        {
            this.yStep = value;
            this.patternStream.Dictionary.Set("YStep", new PdfNumber(this.yStep));
        }
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public override float[] Matrix
    {
        get
        {
            return this.matrix;
        }
        set
        {
            // Exactly six values are required, otherwise LoadException is thrown and neither the
            // field nor the dictionary changes.
            if (value.Length != 6)
            {
                throw new LoadException();
            }
            // The caller's array reference is kept, while the dictionary gets numbers copied now.
            // Later edits to that array show in the getter but not in the Matrix entry.
            this.matrix = value;
            PdfArray array = new PdfArray();
            for (int i = 0; i < 6; i++)
            {
                array.Add(new PdfNumber(this.matrix[i]));
            }
            this.patternStream.Dictionary.Set("Matrix", array);
        }
    }

    public MatrixCurveKind(float _x, float _y)
    {
        // The content stream and resources are created first, so the canvas and the pattern stream
        // can share them.
        this.contentStream = new MemoryStream();
        this.resources = new FileOptions();
        this.canvas = new PdfCanvas(this.contentStream, this.resources, _x, _y);
        this.patternStream = new PdfStream(new PdfDictionary2(), this.contentStream);
        this.tilingMode = CapStyle.NoTiling;
        this.background = AffineTransform.NotForeground;
        // Height comes from _y and width from _x. Both steps start equal to the size, and the
        // matrix starts as identity.
        this.height = _y;
        this.width = _x;
        this.matrix = new float[6] 
        {
            1f,
            0f,
            0f,
            1f,
            0f,
            0f
        };
        this.xStep = _x;
        this.yStep = _y;
        PdfDictionary2 dictionary = this.patternStream.Dictionary;
        // PatternType comes from Name, which CurveKindBase returns as "Pattern", and PaintType
        // from Kind's integer value.
        dictionary.Set("PatternType", new PdfName(this.Name));
        dictionary.Set("PaintType", new PdfNumber((int)this.Kind));
        dictionary.Set("TilingType", new PdfNumber((int)this.tilingMode));
        dictionary.Set("Background", new PdfNumber((int)this.background));
        PdfArray element = new PdfArray();
        element.Add(new PdfNumber(0d));
        element.Add(new PdfNumber(0d));
        element.Add(new PdfNumber(this.width));
        element.Add(new PdfNumber(this.height));
        dictionary.Set("BBox", element);
        dictionary.Set("XStep", new PdfNumber(this.xStep));
        dictionary.Set("YStep", new PdfNumber(this.yStep));
        // Resources points at resources.Root, so resources the canvas registers appear in the
        // pattern dictionary.
        dictionary.Set("Resources", this.resources.Root);
        PdfArray element2 = new PdfArray();
        for (int j = 0; j < 6; j++)
        {
            element2.Add(new PdfNumber(this.matrix[j]));
        }
        dictionary.Set("Matrix", element2);
        this.resourceName = "";
    }

    public override object Clone()
    {
        // Passing width and height as _x and _y reproduces the size. The setters below rewrite
        // their dictionary entries on the copy.
        MatrixCurveKind copy = new MatrixCurveKind(this.width, this.height);
        copy.Kind2 = this.background;
        copy.OffsetX = this.xStep;
        copy.OffsetY = this.yStep;
        copy.Matrix = (float[])this.matrix.Clone();
        // Resources are copied through CopyFrom into the new instance's own FileOptions root.
        copy.canvas.Resources.Root.CopyFrom(this.canvas.Resources.Root);
        byte[] array = new byte[this.canvas.ContentStream.Length];
        // Reading moves the source position to the end. The copy writes from position 0 into its
        // fresh, empty stream.
        this.canvas.ContentStream.Position = 0L;
        this.canvas.ContentStream.Read(array, 0, array.Length);
        copy.canvas.ContentStream.Position = 0L;
        copy.canvas.ContentStream.Write(array, 0, array.Length);
        return copy;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override void WriteAlternate(MemoryStream memoryStream, FileOptions cls)
    {
        // Resolves on each write. Both operators then reference the color space "Pattern" and the
        // resolved name, with no components.
        resourceName = cls.Resolve(ResourceKind.Pattern, patternStream);
        new SetFillColorSpace(this.Name).DecodeFromStream(memoryStream);
        new SetFillColorNamed(new float[0], this.resourceName).DecodeFromStream(memoryStream);
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override void WriteNormal(MemoryStream memoryStream, FileOptions cls)
    {
        resourceName = cls.Resolve(ResourceKind.Pattern, patternStream);
        new SetStrokeColorSpace(this.Name).DecodeFromStream(memoryStream);
        new SetStrokeColorNamed(new float[0], this.resourceName).DecodeFromStream(memoryStream);
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override bool WriteAlternateDiff(CurveKind obj, MemoryStream memoryStream, FileOptions cls)
    {
        // Returns true and lets obj write its full fill operators when obj is another type or its
        // last resolved name differs. Returns false, writing nothing, when the names match.
        resourceName = cls.Resolve(ResourceKind.Pattern, patternStream);
        MatrixCurveKind other = obj as MatrixCurveKind;
        if (other == null)
        {
            obj.WriteAlternate(memoryStream, cls);
        }
        else if (!this.resourceName.Equals(other.resourceName))
        {
            obj.WriteAlternate(memoryStream, cls);
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    internal override bool WriteNormalDiff(CurveKind obj, MemoryStream memoryStream, FileOptions cls)
    {
        // Same rule as WriteAlternateDiff for the stroke operators; this instance's name is
        // re-resolved before the comparison.
        resourceName = cls.Resolve(ResourceKind.Pattern, patternStream);
        MatrixCurveKind other = obj as MatrixCurveKind;
        if (other == null)
        {
            obj.WriteNormal(memoryStream, cls);
        }
        else if (!this.resourceName.Equals(other.resourceName))
        {
            obj.WriteNormal(memoryStream, cls);
        }
        else
        {
            return false;
        }
        return true;
    }
}
