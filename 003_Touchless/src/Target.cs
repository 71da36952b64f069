/*
 * Models PDF colour-space and colour operators for stroking and filling as IContentOperator value
 * types. Uppercase tokens (CS, SC, SCN, G, RG) set stroking colour and lowercase ones (cs, sc,
 * scn, g) set filling colour, following PDF's convention. Each WriteContent writes its operands,
 * each followed by a space, and then the token; WriteTo passes the stream and the operator to
 * GraphicsWriter.WriteSegment.
 */
using System.IO;

/// <summary>
/// Emits CS, which selects the stroking colour space by name. In PDF this also resets the stroking
/// colour to that space's initial value, so a following SC or SCN must supply the components.
/// </summary>
internal struct SetStrokeColorSpaceOperator : IContentOperator
{
    public SetStrokeColorSpaceOperator(string name)
    {
        Name = name;
    }

    public OperatorType Type => OperatorType.SetStrokeColorSpace;

    public string Name { get; }

    public void WriteContent(MemoryStream stream)
    {
        PdfName.Write(stream, Name);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'C');
        stream.WriteByte((byte)'S');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits cs, the filling form of CS.
/// </summary>
internal struct SetFillColorSpaceOperator : IContentOperator
{
    public SetFillColorSpaceOperator(string name)
    {
        Name = name;
    }

    public OperatorType Type => OperatorType.SetFillColorSpace;

    public string Name { get; }

    public void WriteContent(MemoryStream stream)
    {
        PdfName.Write(stream, Name);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'c');
        stream.WriteByte((byte)'s');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits SC with however many components the array holds, and nothing here compares that count with
/// the current colour space. Every component is followed by a space: {0.2, 0.4, 0.6} writes three
/// numbers and three spaces before SC, and an empty array writes only SC.
/// </summary>
internal struct SetStrokeColorOperator : IContentOperator
{
    public SetStrokeColorOperator(float[] components)
    {
        Components = components;
    }

    public OperatorType Type => OperatorType.SetStrokeColor;

    public float[] Components { get; }

    public void WriteContent(MemoryStream stream)
    {
        for (int i = 0; i < Components.Length; i++)
        {
            TextHelpers.WriteNumber(Components[i], stream);
            stream.WriteByte((byte)' ');
        }
        stream.WriteByte((byte)'S');
        stream.WriteByte((byte)'C');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits SCN, which is SC with an optional trailing pattern name. The one-argument constructor
/// stores an empty Name, which WriteContent treats as no name. A default instance leaves both
/// Components and Name null, so WriteContent throws at Components.Length.
/// </summary>
internal struct SetStrokeColorNamedOperator : IContentOperator
{
    public SetStrokeColorNamedOperator(float[] components)
    {
        Components = components;
        Name = "";
    }

    public OperatorType Type => OperatorType.SetStrokeColorNamed;

    public SetStrokeColorNamedOperator(float[] components, string name)
    {
        Components = components;
        Name = name;
    }

    public float[] Components { get; }

    public string Name { get; }

    public void WriteContent(MemoryStream stream)
    {
        for (int i = 0; i < Components.Length; i++)
        {
            TextHelpers.WriteNumber(Components[i], stream);
            stream.WriteByte((byte)' ');
        }
        // The name is written after all the components, the order PDF expects for pattern colour
        // spaces.
        if (Name != "")
        {
            PdfName.Write(stream, Name);
            stream.WriteByte((byte)' ');
        }
        stream.WriteByte((byte)'S');
        stream.WriteByte((byte)'C');
        stream.WriteByte((byte)'N');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits sc, the filling form of SC, with the same layout.
/// </summary>
internal struct SetFillColorOperator : IContentOperator
{
    public SetFillColorOperator(float[] components)
    {
        Components = components;
    }

    public OperatorType Type => OperatorType.SetFillColor;

    public float[] Components { get; }

    public void WriteContent(MemoryStream stream)
    {
        for (int i = 0; i < Components.Length; i++)
        {
            TextHelpers.WriteNumber(Components[i], stream);
            stream.WriteByte((byte)' ');
        }
        stream.WriteByte((byte)'s');
        stream.WriteByte((byte)'c');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits scn, the filling form of SCN; an empty Name here also writes the components only.
/// </summary>
internal struct SetFillColorNamedOperator : IContentOperator
{
    public SetFillColorNamedOperator(float[] components)
    {
        Components = components;
        Name = "";
    }

    public OperatorType Type => OperatorType.SetFillColorNamed;

    public SetFillColorNamedOperator(float[] components, string name)
    {
        Components = components;
        Name = name;
    }

    public float[] Components { get; }

    public string Name { get; }

    public void WriteContent(MemoryStream stream)
    {
        for (int i = 0; i < Components.Length; i++)
        {
            TextHelpers.WriteNumber(Components[i], stream);
            stream.WriteByte((byte)' ');
        }
        if (Name != "")
        {
            PdfName.Write(stream, Name);
            stream.WriteByte((byte)' ');
        }
        stream.WriteByte((byte)'s');
        stream.WriteByte((byte)'c');
        stream.WriteByte((byte)'n');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits G, which sets DeviceGray as the stroking colour space and sets the gray level in one step;
/// 0 is black and 1 is white.
/// </summary>
internal struct SetStrokeGrayOperator : IContentOperator
{
    public SetStrokeGrayOperator(float gray)
    {
        Gray = gray;
    }

    public OperatorType Type => OperatorType.SetStrokeGray;

    public float Gray { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(Gray, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'G');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits g, the filling form of G.
/// </summary>
internal struct SetFillGrayOperator : IContentOperator
{
    public SetFillGrayOperator(float gray)
    {
        Gray = gray;
    }

    public OperatorType Type => OperatorType.SetFillGray;

    public float Gray { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(Gray, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'g');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits RG with red, green and blue in that order, each from 0 to 1, and also switches the
/// stroking colour space to DeviceRGB; 1 0 0 RG gives pure red.
/// </summary>
internal struct SetStrokeRgbOperator : IContentOperator
{
    public SetStrokeRgbOperator(float r, float g, float b)
    {
        R = r;
        G = g;
        B = b;
    }

    public OperatorType Type => OperatorType.SetStrokeRgb;

    public float R { get; }

    public float G { get; }

    public float B { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(R, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(G, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(B, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'R');
        stream.WriteByte((byte)'G');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
