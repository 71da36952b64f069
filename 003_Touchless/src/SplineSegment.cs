/*
 * A sampled segment that mirrors its settings into the dictionary of a body stream, which is
 * created over its own memory stream. Both constructors set every field first and then call
 * WriteDictionary, which writes all of them under their keys. After that, each property setter
 * clones its input and replaces just its own entry. The default constructor also appends one byte
 * to the stream. Getters return clones, so outside edits never reach the stored arrays.
 */
using System.Collections.Generic;
using System.IO;

class SplineSegment : Segment
{
    #region Variables

    /// <summary>
    /// The body and the stream are fixed for the object's lifetime, and the body is created over
    /// this same stream instance.
    /// </summary>
    private readonly PdfStream2 body;
    private readonly MemoryStream stream;
    private float[] xs;
    private float[] ys;
    private int[] counts;
    private int degree;
    private int multiplicity;
    private float[] domains;
    private float[] weights;

    #endregion

    #region Constructors

    public SplineSegment()
    {
        stream = new MemoryStream();
        body = new PdfStream2(new PdfDictionary2(), stream);
        xs = new float[2] { 0f, 1f };
        ys = new float[2] { 0f, 1f };
        counts = new int[1] { 2 };
        degree = 1;
        multiplicity = 1;
        // Domains holds one pair per count, 0 and count minus 1; with the default count of 2 this
        // gives {0, 1}.
        domains = new float[counts.Length * 2];
        domains[0] = 0f;
        domains[1] = counts[0] - 1;
        weights = new float[2] { 0f, 1f };
        // WriteDictionary reads every field, so it must run only after all of them are assigned.
        WriteDictionary();

        byte sample = 1 << 6;
        // Seeking to the end appends the byte. For this new stream that end is position 0, so
        // afterwards the stream holds exactly one byte.
        stream.Position = stream.Length;
        stream.WriteByte(sample);
    }

    public SplineSegment(float[] xs, float[] ys, int[] counts, int degree)
    {
        stream = new MemoryStream();
        body = new PdfStream2(new PdfDictionary2(), stream);
        // Inputs are cloned, so the caller's arrays can change later without affecting this
        // segment; a null argument throws here.
        this.xs = (float[])xs.Clone();
        this.ys = (float[])ys.Clone();
        this.counts = (int[])counts.Clone();
        this.degree = degree;
        // For counts {4, 3}, this loop gives domains {0, 3, 0, 2}.
        domains = new float[this.counts.Length * 2];
        for (int i = 0; i < this.counts.Length; i++)
        {
            domains[2 * i] = 0f;
            domains[2 * i + 1] = this.counts[i] - 1;
        }
        // Weights start as their own copy of ys, separate from the copy stored in the ys field.
        weights = (float[])ys.Clone();
        WriteDictionary();
    }

    #endregion


    #region Public Properties

    public override SegmentKind Kind
    {
        get { return SegmentKind.Sampled; }
    }

    public override float[] Xs
    {
        set {
            xs = (float[])value.Clone();
            PdfArray array = new PdfArray();
            for (int i = 0; i < xs.Length; i++)
                array.Add(new PdfNumber(xs[i]));
            body.Dictionary.Set(StringTable.Get(284714), array);
        }
        get
        {
            return (float[])xs.Clone();
        }
    }

    public override float[] Ys
    {
        set {
            ys = (float[])value.Clone();
            PdfArray array = new PdfArray();
            for (int i = 0; i < ys.Length; i++)
                array.Add(new PdfNumber(ys[i]));
            body.Dictionary.Set(StringTable.Get(284705), array);
        }
        get { 
            return (float[])ys.Clone();
        }
    }

    public override PdfStream2 Body
    {
        get { return body; }
    }

    public int Degree
    {
        set {
            degree = value;
            body.Dictionary.Set(StringTable.Get(284735), new PdfNumber(degree));
        }
        get { 
            return degree;
        }
    }

    /// <summary>
    /// Only the counts entry changes here. Domains keeps the pairs computed earlier, so set it as
    /// well if the counts change.
    /// </summary>
    public int[] Counts
    {
        set {
            counts = (int[])value.Clone();
            PdfArray array = new PdfArray();
            for (int i = 0; i < counts.Length; i++)
                array.Add(new PdfNumber(counts[i]));
            body.Dictionary.Set(StringTable.Get(284685), array);
        }
        get { 
            return (int[])counts.Clone();
        }
    }

    public int Multiplicity
    {
        set {
            multiplicity = value;
            body.Dictionary.Set(StringTable.Get(284682), new PdfNumber(multiplicity));
        }
        get { 
            return multiplicity;
        }
    }

    public float[] Domains
    {
        set {
            domains = (float[])value.Clone();
            PdfArray array = new PdfArray();
            for (int i = 0; i < domains.Length; i++)
                array.Add(new PdfNumber(domains[i]));
            body.Dictionary.Set(StringTable.Get(284672), array);
        }
        get { 
            return (float[])domains.Clone();
        }
    }

    public float[] Weights
    {
        set {
            weights = (float[])value.Clone();
            PdfArray array = new PdfArray();
            for (int i = 0; i < weights.Length; i++)
                array.Add(new PdfNumber(weights[i]));
            body.Dictionary.Set(StringTable.Get(284703), array);
        }
        get { 
            return (float[])weights.Clone();
        }
    }

    /// <summary>
    /// Returns the underlying stream itself, not a copy, so callers can write to it or move its
    /// position.
    /// </summary>
    public MemoryStream Stream
    {
        get { return stream; }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Writes a fixed number 0 and then every field under its key, replacing any entries already
    /// there. Each array is built fresh from the current field values.
    /// </summary>
    private void WriteDictionary()
    {
        PdfArray array = new PdfArray();
        PdfDictionary2 dictionary = body.Dictionary;

        dictionary.Set(StringTable.Get(284694), new PdfNumber(0d));

        for (int i = 0; i < xs.Length; i++)
            array.Add(new PdfNumber(xs[i]));
        dictionary.Set(StringTable.Get(284779), array);

        array = new PdfArray();
        for (int i = 0; i < ys.Length; i++)
            array.Add(new PdfNumber(ys[i]));
        dictionary.Set(StringTable.Get(284770), array);

        array = new PdfArray();
        for (int i = 0; i < counts.Length; i++)
            array.Add(new PdfNumber(counts[i]));
        dictionary.Set(StringTable.Get(284792), array);

        dictionary.Set(StringTable.Get(284789), new PdfNumber(degree));
        dictionary.Set(StringTable.Get(284747), new PdfNumber(multiplicity));

        array = new PdfArray();
        for (int i = 0; i < domains.Length; i++)
            array.Add(new PdfNumber(domains[i]));
        dictionary.Set(StringTable.Get(284737), array);

        array = new PdfArray();
        for (int i = 0; i < weights.Length; i++)
            array.Add(new PdfNumber(weights[i]));
        dictionary.Set(StringTable.Get(284760), array);
    }

    #endregion

}
