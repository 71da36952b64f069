/*
 * Wraps one immutable bool as a PDF object. Accept writes it as the ASCII bytes of true or false,
 * Clone returns a new wrapper with the same value, and Visit does nothing because it has no
 * children.
 */
using System.IO;

// ReSharper disable once CheckNamespace

internal class PdfBoolean : PdfObject
{
	/// <summary>
	/// Depth is fixed at -1 and writes are discarded, so a boolean is never numbered.
	/// </summary>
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

	public PdfBoolean(bool value)
	{
		this.value = value;
	}

	public bool GetValue()
	{
		return this.value;
	}

	public PdfObject Clone()
	{
		return new PdfBoolean(this.value);
	}

	public void Accept(WriteContext context)
	{
		Stream output = context.output;
		// For false, 'fa' is written here and 'lse' after the branch; for true, 'true' is written
		// and the method returns early.
		if (!this.value)
		{
			output.WriteByte(102);
			output.WriteByte(97);
		}
		else
		{
			output.WriteByte(116);
			output.WriteByte(114);
			output.WriteByte(117);
			output.WriteByte(101);
			return;
		}
		output.WriteByte(108);
		output.WriteByte(115);
		output.WriteByte(101);
	}

	public override string ToString()
	{
		if (this.value)
		{
			return ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\u87EB\xE842\x830C\u802E\uCD06\uC0E3", 57522);
		}
		return ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\xE417\u8D46\uE9B6\uE296\uAFF8\uBC8D", 60831);
	}

	public void Visit(ResourceBuilder builder)
	{
	}

	private bool value;
}
