/// <summary>
/// PDF number, held as a double; a direct object only, so ObjectNumber is always -1.
/// </summary>
internal class PdfNumber : PdfObject
{
	private readonly double value;

	public int ObjectNumber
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

	/// <summary>
	/// Written by TextHelpers.WriteNumber, which keeps at most eight fractional digits.
	/// </summary>
	public void Write(PdfWriteContext context)
	{
		TextHelpers.WriteNumber(this.value, context.Output);
	}

	public void Accept(RecordTable table)
	{
	}

	public PdfObject Clone()
	{
		return new PdfNumber(this.value);
	}

	public override string ToString()
	{
		return this.value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
