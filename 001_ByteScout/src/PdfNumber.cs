/// <summary>
/// Holds an immutable double. Accept hands the formatting to DataFormatting.WriteDouble, while
/// ToString uses the default double formatting of the current culture. Depth stays -1, so numbers
/// never become segments.
/// </summary>
internal class PdfNumber : PdfObject
{
    private readonly double value;

    public int Depth
    {
        get
        {
            return -1;
        }
        set
        {
        }
    }

    public PdfNumber(double value)
    {
        this.value = value;
    }

    public double GetValue()
    {
        return this.value;
    }

    public void Accept(WriteContext context)
    {
        DataFormatting.WriteDouble(this.value, context.output);
    }

    public override string ToString()
    {
        return this.value.ToString();
    }

    public PdfObject Clone()
    {
        return new PdfNumber(this.value);
    }

    public void Visit(ResourceBuilder resources)
    {
    }
}
