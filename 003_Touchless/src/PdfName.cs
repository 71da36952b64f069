using System.IO;
using System.Text;

/// <summary>
/// PDF name; the value is held without its leading slash. A direct object only, so ObjectNumber
/// is always -1.
/// </summary>
internal class PdfName : PdfObject
{
	private readonly string name;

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

	public PdfName(string name)
	{
		this.name = name;
	}

	public string GetValue()
	{
		return this.name;
	}

	public void Write(PdfWriteContext context)
	{
		PdfName.Write(context.Output, this.name);
	}

	/// <summary>
	/// Writes "/" and the UTF-8 bytes of the name; bytes outside '!'..'~', '#' and the
	/// delimiters are written as "#" and two upper-case hex digits.
	/// </summary>
	public static void Write(Stream stream, string name)
	{
		stream.WriteByte(47);
		byte[] bytes = Encoding.UTF8.GetBytes(name);
		for (int i = 0; i < bytes.Length; i++)
		{
			byte b = bytes[i];
			if (b < 33 || b > 126 || b == 35 || IsDelimiter(b))
			{
				stream.WriteByte(35);
				stream.WriteByte(HexDigit(b >> 4));
				stream.WriteByte(HexDigit(b & 15));
			}
			else
			{
				stream.WriteByte(b);
			}
		}
	}

	public void Accept(RecordTable table)
	{
	}

	public PdfObject Clone()
	{
		return new PdfName(this.name);
	}

	public override string ToString()
	{
		return this.name;
	}

	private static bool IsDelimiter(byte b)
	{
		return b == 40 || b == 41 || b == 60 || b == 62 || b == 91 || b == 93 || b == 123 || b == 125 || b == 47 || b == 37;
	}

	private static byte HexDigit(int value)
	{
		return (byte)(value < 10 ? 48 + value : 55 + value);
	}
}
