/*
 * Builds a PDF exponential function whose values are held twice: in private arrays and as entries
 * in the dictionary of the PdfStream that Dictionary exposes. The constructor sets defaults
 * (domain [0, 1], empty range, C0 [0], C1 [1], exponent 2) and writes each one under a decoded
 * key, leaving range out while it is empty. Each setter stores a copy of its value and rewrites
 * its own entry, so setting C1 to [0.5] replaces the stored array and its entry together.
 */
using System;

internal class ExponentialFunction : PdfFunction2
{
    private PdfStream stream;

    private float[] domain;

    private float[] range;

    private float[] c0;

    private float[] c1;

    private float exponent;

    public override FunctionType FunctionType =>
        FunctionType.Exponential;

    public override float[] Domain
    {
        get
        {
            // Getters hand out copies, so callers cannot change the array that mirrors the
            // dictionary entry.
            return (float[])domain.Clone();
        }
        set
        {
            // The input is cloned before use, so later edits by the caller do not reach this
            // object, and a null value throws when Clone is called.
            domain = (value.Clone() as float[]);
            PdfArray array = new PdfArray();
            int i = 0;
            while (true)
            {
                if (i < domain.Length)
                {
                    array.Add(new PdfNumber(domain[i]));
                    i++;
                    continue;
                }
                break;
            }
            stream.Dictionary.Set(ResourceStrings.DecodeString(" ", 63386), array);
        }
    }

    public override float[] Range
    {
        get
        {
            return (float[])range.Clone();
        }
        set
        {
            // Unlike the constructor, this setter writes the entry even when the new range is
            // empty.
            range = (value.Clone() as float[]);
            PdfArray array = new PdfArray();
            int i = 0;
            while (true)
            {
                if (i < range.Length)
                {
                    array.Add(new PdfNumber(range[i]));
                    i++;
                    continue;
                }
                break;
            }
            stream.Dictionary.Set(ResourceStrings.DecodeString(" ", 62934), array);
        }
    }

    public override PdfStream Dictionary =>
        stream;

    public float[] C0
    {
        get
        {
            return (float[])c0.Clone();
        }
        set
        {
            c0 = (value.Clone() as float[]);
            PdfArray array = new PdfArray();
            int i = 0;
            while (true)
            {
                if (i < c0.Length)
                {
                    array.Add(new PdfNumber(c0[i]));
                    i++;
                    continue;
                }
                break;
            }
            stream.Dictionary.Set(ResourceStrings.DecodeString(" ", 59823), array);
        }
    }

    public float[] C1
    {
        get
        {
            return (float[])c1.Clone();
        }
        set
        {
            c1 = (value.Clone() as float[]);
            PdfArray array = new PdfArray();
            int i = 0;
            while (true)
            {
                if (i < c1.Length)
                {
                    array.Add(new PdfNumber(c1[i]));
                    i++;
                    continue;
                }
                break;
            }
            stream.Dictionary.Set(ResourceStrings.DecodeString(" ", 63295), array);
        }
    }

    public float Exponent
    {
        get
        {
            return exponent;
        }
        set
        {
            exponent = value;
            // The float is written as a single PdfNumber, replacing the earlier entry under this
            // key.
            stream.Dictionary.Set(ResourceStrings.DecodeString(" ", 62719), new PdfNumber(exponent));
        }
    }

    public ExponentialFunction()
    {
        stream = new PdfStream();
        PdfDictionary2 dictionary = stream.Dictionary;
        PdfArray array = new PdfArray();
        domain = new float[2]
        {
            0f,
            1f
        };
        // The range starts out empty, so the constructor adds no range entry until Range is set.
        range = new float[0];
        c0 = new float[1];
        c1 = new float[1]
        {
            1f
        };
        // Under the PDF rule f(x) = C0 + x^N·(C1 − C0), these defaults give f(x) = x², so x = 0.5
        // maps to 0.25.
        exponent = 2f;
        // This first entry is the fixed number 2.0 and does not follow the exponent field, which
        // is written at the end.
        dictionary.Set(ResourceStrings.DecodeString(" ", 59333), new PdfNumber(2.0));
        for (int i = 0; i < domain.Length; i++)
        {
            array.Add(new PdfNumber(domain[i]));
        }
        dictionary.Set(ResourceStrings.DecodeString(" ", 61678), array);
        array = new PdfArray();
        for (int j = 0; j < range.Length; j++)
        {
            array.Add(new PdfNumber(range[j]));
        }
        // Skips the entry while the range is empty, as it is with the defaults above.
        if (array.Count != 0)
        {
            dictionary.Set(ResourceStrings.DecodeString(" ", 63113), array);
        }
        array = new PdfArray();
        for (int k = 0; k < c0.Length; k++)
        {
            array.Add(new PdfNumber(c0[k]));
        }
        dictionary.Set(ResourceStrings.DecodeString(" ", 60513), array);
        array = new PdfArray();
        int num = 0;
        while (true)
        {
            if (num < c1.Length)
            {
                array.Add(new PdfNumber(c1[num]));
                num++;
                continue;
            }
            break;
        }
        dictionary.Set(ResourceStrings.DecodeString(" ", 59334), array);
        dictionary.Set(ResourceStrings.DecodeString(" ", 60150), new PdfNumber(exponent));
    }
}
