/// <summary>
/// The PDF null object; RecordTable stores it for an object that could not be loaded, so a
/// later read does not try again.
/// </summary>
internal class DataEmpty : PdfObject
{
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
	/// Writes the keyword null.
	/// </summary>
	public void Write(PdfWriteContext context)
	{
		context.Output.WriteByte(110);
		context.Output.WriteByte(117);
		context.Output.WriteByte(108);
		context.Output.WriteByte(108);
	}

	public void Accept(RecordTable table)
	{
	}

	public PdfObject Clone()
	{
		return new DataEmpty();
	}

	public override string ToString()
	{
		return "null";
	}
}
