/*
 * Builds a sampled PDF function as a stream whose dictionary describes the function and whose
 * MemoryStream holds the packed sample bytes. Both constructors fill every dictionary entry
 * through WriteDictionary. After that, each property setter stores a copy of its value and
 * rewrites the matching entry at once. Getters return copies, so callers cannot change the fields
 * without going through a setter. Sample bytes are written through Data.
 */
using System;
using System.IO;

internal class SampledFunction : PdfFunction2
{

    public override FunctionType FunctionType { get { return FunctionType.Sampled; } }

    /// <summary>
    /// The setter rebuilds the whole array entry from the stored copy, so the dictionary matches
    /// the field after every assignment.
    /// </summary>
    public override float[] Domain
    {
        get
        {
            return (float[])domain.Clone();
        }
        set
        {
            domain = (float[])value.Clone();
            var array2 = new PdfArray();
            for (int i = 0; i < domain.Length; i++)
            {
                array2.Add(new PdfNumber(domain[i]));
            }
            stream.Dictionary.Set(ResourceStrings.DecodeString("", 60236), array2);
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
            range = (float[])value.Clone();
            var array2 = new PdfArray();
            for (int i = 0; i < range.Length; i++)
            {
                array2.Add(new PdfNumber(range[i]));
            }
            stream.Dictionary.Set(ResourceStrings.DecodeString("", 59209), array2);
        }
    }
    /// <summary>
    /// Returns the stream itself, which carries both the dictionary and the sample data.
    /// </summary>
    public override PdfStream Dictionary { get { return stream; } }
    public int BitsPerSample
    {
        get
        {
            return bitsPerSample;
        }
        set
        {
            bitsPerSample = value;
            stream.Dictionary.Set(ResourceStrings.DecodeString("", 61334), new PdfNumber(bitsPerSample));
        }
    }
    public int[] Size
    {
        get
        {
            return (int[])size.Clone();
        }
        set
        {
            size = (int[])value.Clone();
            var array2 = new PdfArray();
            for (int i = 0; i < size.Length; i++)
            {
                array2.Add(new PdfNumber(size[i]));
            }
            stream.Dictionary.Set(ResourceStrings.DecodeString("", 60682), array2);
        }
    }
    public int Order
    {
        get
        {
            return order;
        }
        set
        {
            order = value;
            stream.Dictionary.Set(ResourceStrings.DecodeString("", 58432), new PdfNumber(order));
        }
    }
    public float[] Encode
    {
        get
        {
            return (float[])encode.Clone();
        }
        set
        {
            encode = (float[])value.Clone();
            var array2 = new PdfArray();
            for (int i = 0; i < encode.Length; i++)
            {
                array2.Add(new PdfNumber(encode[i]));
            }
            stream.Dictionary.Set(ResourceStrings.DecodeString("", 58728), array2);
        }
    }
    public float[] Decode
    {
        get
        {
            return (float[])decode.Clone();
        }
        set
        {
            decode = (float[])value.Clone();
            var array2 = new PdfArray();
            for (int i = 0; i < decode.Length; i++)
            {
                array2.Add(new PdfNumber(decode[i]));
            }
            stream.Dictionary.Set(ResourceStrings.DecodeString("", 62917), array2);
        }
    }
    /// <summary>
    /// This is the same MemoryStream handed to the PdfStream, so bytes written here become the
    /// stream's content.
    /// </summary>
    public MemoryStream Data { get { return data; } }
    private readonly PdfStream stream;
    private readonly MemoryStream data;
    private float[] domain;
    private float[] range;
    private int[] size;
    private int bitsPerSample;
    private int order;
    private float[] encode;
    private float[] decode;

    /// <summary>
    /// The default describes one input and one output, two samples at one bit each, and encode [0,
    /// size−1] = [0, 1].
    /// </summary>
    public SampledFunction()
    {
        data = new MemoryStream();
        stream = new PdfStream(new PdfDictionary2(), data);
        domain = new float[2] { 0f, 1f };
        range = new float[2] { 0f, 1f };
        size = new int[1] { 2 };
        bitsPerSample = 1;
        order = 1;
        encode = new float[size.Length * 2];
        encode[0] = 0f;
        encode[1] = size[0] - 1;
        decode = new float[2] { 0f, 1f };
        WriteDictionary();
        // 1 << 6 gives binary 01000000. With one-bit samples packed from the high bit, the first
        // two bits are the samples 0 and 1, which decode over [0, 1] to a ramp from 0 to 1.
        byte b = 1;
        b <<= 6;
        // Moving to the end makes the byte an append rather than an overwrite.
        data.Position = data.Length;
        data.WriteByte(b);
    }
    /// <summary>
    /// The inputs are cloned, so later edits to the caller's arrays have no effect. The data stream
    /// starts empty, so the caller must write the samples.
    /// </summary>
    public SampledFunction(float[] domain, float[] range, int[] size, int bitsPerSample)
    {
        data = new MemoryStream();
        stream = new PdfStream(new PdfDictionary2(), data);
        this.domain = (float[])domain.Clone();
        this.range = (float[])range.Clone();
        this.size = (int[])size.Clone();
        this.bitsPerSample = bitsPerSample;
        order = 1;
        // Each dimension gets encode [0, size[i]−1]. For example, size {4, 3} gives {0, 3, 0, 2}.
        encode = new float[this.size.Length * 2];
        for (int i = 0; i < this.size.Length; i++)
        {
            encode[2 * i] = 0f;
            encode[2 * i + 1] = this.size[i] - 1;
        }
        // Decode defaults to a copy of the range.
        decode = (float[])range.Clone();
        WriteDictionary();
    }
    /// <summary>
    /// Writes every entry from the current fields, so both constructors call it only after all
    /// fields are assigned. A fresh PdfArray is built for each array entry. The first entry written
    /// is the number 0.
    /// </summary>
    private void WriteDictionary()
    {
        PdfArray array = new PdfArray();
        PdfDictionary2 dictionary = stream.Dictionary;
        dictionary.Set(ResourceStrings.DecodeString("", 62099), new PdfNumber(0.0));
        for (int i = 0; i < domain.Length; i++)
        {
            array.Add(new PdfNumber(domain[i]));
        }
        dictionary.Set(ResourceStrings.DecodeString("", 57585), array);
        array = new PdfArray();
        for (int i = 0; i < range.Length; i++)
        {
            array.Add(new PdfNumber(range[i]));
        }
        dictionary.Set(ResourceStrings.DecodeString("", 61092), array);
        array = new PdfArray();
        for (int i = 0; i < size.Length; i++)
        {
            array.Add(new PdfNumber(size[i]));
        }
        dictionary.Set(ResourceStrings.DecodeString("", 57374), array);
        dictionary.Set(ResourceStrings.DecodeString("", 57840), new PdfNumber(bitsPerSample));
        dictionary.Set(ResourceStrings.DecodeString("", 62958), new PdfNumber(order));
        array = new PdfArray();
        for (int i = 0; i < encode.Length; i++)
        {
            array.Add(new PdfNumber(encode[i]));
        }
        dictionary.Set(ResourceStrings.DecodeString("", 59479), array);
        array = new PdfArray();
        for (int i = 0; i < decode.Length; i++)
        {
            array.Add(new PdfNumber(decode[i]));
        }
        dictionary.Set(ResourceStrings.DecodeString("", 60182), array);
    }
}
