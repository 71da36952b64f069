using System.IO;
using System.Text;

/// <summary>
/// PDF string, held as its bytes; written as a literal "(...)" or, when hex is set, as "&lt;...&gt;".
/// A direct object only, so ObjectNumber is always -1.
/// </summary>
internal class PdfString : PdfObject
{
	private readonly byte[] data;

	private readonly bool hex;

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

	public PdfString(byte[] data, bool hex)
	{
		this.data = data;
		this.hex = hex;
	}

	/// <summary>
	/// Text whose characters all fit in one byte is held as those bytes; other text is held as
	/// UTF-16BE after the byte order mark FE FF.
	/// </summary>
	public PdfString(string text, bool hex)
	{
		this.hex = hex;
		bool singleByte = true;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] > '\u00ff')
			{
				singleByte = false;
				break;
			}
		}
		if (singleByte)
		{
			this.data = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				this.data[i] = (byte)text[i];
			}
			return;
		}
		this.data = new byte[text.Length * 2 + 2];
		this.data[0] = 254;
		this.data[1] = 255;
		Encoding.BigEndianUnicode.GetBytes(text, 0, text.Length, this.data, 2);
	}

	public byte[] GetBytes()
	{
		return this.data;
	}

	/// <summary>
	/// Bytes that start with FE FF are read as UTF-16BE, others one character a byte.
	/// </summary>
	public string GetText()
	{
		if (this.data.Length >= 2 && this.data[0] == 254 && this.data[1] == 255)
		{
			return Encoding.BigEndianUnicode.GetString(this.data, 2, this.data.Length - 2);
		}
		char[] chars = new char[this.data.Length];
		for (int i = 0; i < this.data.Length; i++)
		{
			chars[i] = (char)this.data[i];
		}
		return new string(chars);
	}

	/// <summary>
	/// With an encryption in the context the bytes are encrypted with the key of the object being
	/// written before they are put in their delimiters.
	/// </summary>
	public void Write(PdfWriteContext context)
	{
		byte[] bytes = this.data;
		if (context.Encryption != null)
		{
			bytes = context.Encryption.Encrypt(this.data, this.data.Length, context.ObjectNumber);
		}
		if (this.hex)
		{
			WriteHex(context.Output, bytes);
			return;
		}
		WriteLiteral(context.Output, bytes);
	}

	public void Accept(RecordTable table)
	{
	}

	public PdfObject Clone()
	{
		return new PdfString(this.data, this.hex);
	}

	public override string ToString()
	{
		return this.GetText();
	}

	/// <summary>
	/// Parentheses and backslash are escaped with a backslash; CR and LF are written as \r and \n.
	/// </summary>
	private static void WriteLiteral(Stream stream, byte[] bytes)
	{
		stream.WriteByte(40);
		for (int i = 0; i < bytes.Length; i++)
		{
			byte b = bytes[i];
			if (b == 40 || b == 41 || b == 92)
			{
				stream.WriteByte(92);
				stream.WriteByte(b);
			}
			else if (b == 13)
			{
				stream.WriteByte(92);
				stream.WriteByte(114);
			}
			else if (b == 10)
			{
				stream.WriteByte(92);
				stream.WriteByte(110);
			}
			else
			{
				stream.WriteByte(b);
			}
		}
		stream.WriteByte(41);
	}

	private static void WriteHex(Stream stream, byte[] bytes)
	{
		stream.WriteByte(60);
		for (int i = 0; i < bytes.Length; i++)
		{
			int high = bytes[i] >> 4;
			int low = bytes[i] & 15;
			stream.WriteByte((byte)(high < 10 ? 48 + high : 55 + high));
			stream.WriteByte((byte)(low < 10 ? 48 + low : 55 + low));
		}
		stream.WriteByte(62);
	}
}
