/*
 * A segment whose settings are kept twice: in private arrays and as entries in the dictionary of
 * its body stream. The constructor fills default values and writes each one into that dictionary.
 * Each setter clones its input, stores the copy and sets a dictionary entry under its key, built
 * fresh from the stored copy. Getters return clones, so changing a returned array touches neither
 * the field nor the dictionary.
 */
using System.Collections.Generic;

class PolylineSegment : Segment
{
    #region Variables

    private PdfStream2 body;
    private float[] xs;
    private float[] ys;
    private float[] starts;
    private float[] ends;
    private float width;

    #endregion

    #region Constructors

    /// <summary>
    /// The defaults are xs {0, 1}, an empty ys, a single start of 0, a single end of 1 and a width
    /// of 2. A fixed number 2 is written first.
    /// </summary>
    public PolylineSegment()
    {
        body = new PdfStream2();
        PdfDictionary2 dictionary = body.Dictionary;
        PdfArray array = new PdfArray();
        xs = new float[2] { 0f, 1f };
        ys = new float[0];
        starts = new float[1] { 0f };
        ends = new float[1] { 1f };
        width = 2f;

        dictionary.Set(StringTable.Get(284899), new PdfNumber(2d));

        for (int i = 0; i < xs.Length; i++)
            array.Add(new PdfNumber(xs[i]));
        dictionary.Set(StringTable.Get(284912), array);

        array = new PdfArray();
        for (int i = 0; i < ys.Length; i++)
            array.Add(new PdfNumber(ys[i]));
        // An empty ys leaves its key unset rather than writing an empty array, so with the
        // defaults the dictionary has no entry for it.
        if (array.Count != 0)
            dictionary.Set(StringTable.Get(284879), array);

        array = new PdfArray();
        for (int i = 0; i < starts.Length; i++)
            array.Add(new PdfNumber(starts[i]));
        dictionary.Set(StringTable.Get(284869), array);

        array = new PdfArray();
        for (int i = 0; i < ends.Length; i++)
            array.Add(new PdfNumber(ends[i]));
        dictionary.Set(StringTable.Get(284864), array);

        dictionary.Set(StringTable.Get(284867), new PdfNumber(width));
    }

    #endregion

    #region Public Properties

    public override SegmentKind Kind
    {
        get { return SegmentKind.Exponential; }
    }

    public override float[] Xs
    {
        set {
            // The clone keeps later edits to the caller's array from reaching this segment. A null
            // value throws here, before the field or the dictionary changes.
            xs = (float[])value.Clone();
            PdfArray array = new PdfArray();
            for (int i = 0; i < xs.Length; i++)
                array.Add(new PdfNumber(xs[i]));
            // The array is rebuilt from the stored copy, so the dictionary entry reflects the
            // value as it was when set.
            body.Dictionary.Set(StringTable.Get(284893), array);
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
            body.Dictionary.Set(StringTable.Get(284884), array);
        }
        get
        {
            return (float[])ys.Clone();
        }
    }

    public override PdfStream2 Body
    {
        get { return body; }
    }

    public float[] Starts
    {
        set {
            // Starts follows the same pattern as Xs: clone, store, then write a new number array
            // under its own key.
            starts = (float[])value.Clone();
            PdfArray array = new PdfArray();
            for (int i = 0; i < starts.Length; i++)
                array.Add(new PdfNumber(starts[i]));
            body.Dictionary.Set(StringTable.Get(284882), array);
        }
        get
        {
            return (float[])starts.Clone();
        }
    }

    public float[] Ends
    {
        set {
            ends = (float[])value.Clone();
            PdfArray array = new PdfArray();
            for (int i = 0; i < ends.Length; i++)
                array.Add(new PdfNumber(ends[i]));
            body.Dictionary.Set(StringTable.Get(284717), array);
        }
        get
        {
            return (float[])ends.Clone();
        }
    }

    public float Width
    {
        set {
            width = value;
            // Width is stored as a single number entry, not an array, and replaces any value
            // written earlier under this key.
            body.Dictionary.Set(StringTable.Get(284712), new PdfNumber(width));
        }
        get
        {
            return width;
        }
    }

    #endregion

}
