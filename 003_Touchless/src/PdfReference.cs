/// <summary>
/// Indirect reference "N 0 R" read from a file; arrays and dictionaries swap it for its target,
/// read from the RecordTable, the first time the value is asked for.
/// </summary>
internal class PdfReference : PdfObject
{
	private readonly RecordTable table;

	private readonly int number;

	public PdfReference(RecordTable table, int number)
	{
		this.table = table;
		this.number = number;
	}

	/// <summary>
	/// Number of the object this reference points at.
	/// </summary>
	public int Number
	{
		get
		{
			return this.number;
		}
	}

	/// <summary>
	/// A reference is itself never an indirect object: always -1.
	/// </summary>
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

	/// <summary>
	/// The target object, or null with no table or a number outside it.
	/// </summary>
	public PdfObject Resolve()
	{
		if (this.table == null)
		{
			return null;
		}
		return this.table.ReadCell(this.number);
	}

	public void Write(PdfWriteContext context)
	{
		TextHelpers.WriteNumber(this.number, context.Output);
		context.Output.WriteByte(32);
		context.Output.WriteByte(48);
		context.Output.WriteByte(32);
		context.Output.WriteByte(82);
	}

	/// <summary>
	/// Containers resolve references before they are registered, so there is nothing to do here.
	/// </summary>
	public void Accept(RecordTable table)
	{
	}

	public PdfObject Clone()
	{
		return new PdfReference(this.table, this.number);
	}

	public override string ToString()
	{
		return this.number.ToString() + " 0 R";
	}
}
