using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Reads PDF syntax from a file or an object stream through a window of bufferSize bytes:
/// numbers, names, strings, arrays, dictionaries, streams, references and the keywords around
/// them. References become PdfReference objects over the RecordTable, resolved when first read.
/// With an encryption set, strings and stream data of objects loaded by LoadObject are decrypted.
/// </summary>
internal class ObjectStreamReader
{
	private readonly Stream stream;

	private readonly RecordTable table;

	private EncryptionInfo encryption;

	private readonly byte[] buffer;

	private long bufferStart;

	private int bufferCount;

	private long position;

	/// <summary>
	/// Number and generation of the object being loaded, for decryption; -1 outside LoadObject.
	/// </summary>
	private int currentNumber = -1;

	private int currentGeneration;

	public ObjectStreamReader(Stream stream, RecordTable table, EncryptionInfo encryption, int bufferSize)
	{
		this.stream = stream;
		this.table = table;
		this.encryption = encryption;
		this.buffer = new byte[bufferSize];
	}

	public long Position
	{
		get
		{
			return this.position;
		}
		set
		{
			this.position = value;
		}
	}

	public long Length
	{
		get
		{
			return this.stream.Length;
		}
	}

	public void SetEncryption(EncryptionInfo info)
	{
		this.encryption = info;
	}

	/// <summary>
	/// Drops the buffered window, so the next read goes to the stream again.
	/// </summary>
	public void ResetBuffer()
	{
		this.bufferCount = 0;
	}

	public static bool IsWhiteSpace(int c)
	{
		return c == 32 || c == 10 || c == 13 || c == 9 || c == 12 || c == 0;
	}

	public static bool IsDelimiter(int c)
	{
		return c == 40 || c == 41 || c == 60 || c == 62 || c == 91 || c == 93 || c == 123 || c == 125 || c == 47 || c == 37;
	}

	/// <summary>
	/// The byte at the position, then the position moves on; -1 at the end.
	/// </summary>
	public int ReadChar()
	{
		int c = this.ByteAt(this.position);
		if (c >= 0)
		{
			this.position++;
		}
		return c;
	}

	/// <summary>
	/// Skips white space and comments. A lone "n" or "f" is skipped too: it is the in-use marker
	/// that ends an entry of a cross-reference table.
	/// </summary>
	public void SkipSeparators()
	{
		while (true)
		{
			this.SkipWhiteSpaceAndComments();
			int c = this.ByteAt(this.position);
			if ((c == 110 || c == 102) && this.IsTokenEnd(this.ByteAt(this.position + 1)))
			{
				this.position++;
				continue;
			}
			return;
		}
	}

	/// <summary>
	/// True, with the position moved past it, when the keyword stands at the position as a whole
	/// token; otherwise the position stays.
	/// </summary>
	public bool MatchKeyword(string keyword)
	{
		for (int i = 0; i < keyword.Length; i++)
		{
			if (this.ByteAt(this.position + i) != keyword[i])
			{
				return false;
			}
		}
		if (!this.IsTokenEnd(this.ByteAt(this.position + keyword.Length)))
		{
			return false;
		}
		this.position += keyword.Length;
		return true;
	}

	/// <summary>
	/// Skips separators, then reads an optionally signed integer; ok is false (and the position
	/// stays after the separators) when no digit follows.
	/// </summary>
	public int ReadInteger(out bool ok)
	{
		this.SkipSeparators();
		return this.ReadDigits(out ok);
	}

	/// <summary>
	/// Reads an integer that starts a cross-reference subsection header, after separators.
	/// </summary>
	public int ReadLeadingInteger(out bool ok)
	{
		this.SkipSeparators();
		return this.ReadDigits(out ok);
	}

	/// <summary>
	/// Position of the first occurrence of text that starts in [from, to), or -1.
	/// </summary>
	public long Find(string text, long from, long to)
	{
		long last = System.Math.Min(to, this.Length - text.Length + 1);
		for (long p = from; p < last; p++)
		{
			if (this.MatchesAt(text, p))
			{
				return p;
			}
		}
		return -1L;
	}

	/// <summary>
	/// Position of the last occurrence of text in the data, or -1.
	/// </summary>
	public long FindLast(string text)
	{
		for (long p = this.Length - text.Length; p >= 0L; p--)
		{
			if (this.MatchesAt(text, p))
			{
				return p;
			}
		}
		return -1L;
	}

	/// <summary>
	/// Reads "N G obj" at the offset and the object after it. Null when no object can be read
	/// there.
	/// </summary>
	public PdfObject LoadObject(int number, long offset, int generation)
	{
		long saved = this.position;
		int savedNumber = this.currentNumber;
		int savedGeneration = this.currentGeneration;
		try
		{
			this.position = offset;
			if (!this.ReadObjectHeader())
			{
				return null;
			}
			this.currentNumber = number;
			this.currentGeneration = generation;
			return this.ReadObject();
		}
		finally
		{
			this.position = saved;
			this.currentNumber = savedNumber;
			this.currentGeneration = savedGeneration;
		}
	}

	/// <summary>
	/// Reads "N G obj" and a stream at the position (a cross-reference stream); null, with the
	/// position unchanged, when there is none.
	/// </summary>
	public PdfStream2 ReadStream()
	{
		long saved = this.position;
		this.SkipWhiteSpaceAndComments();
		if (this.ReadObjectHeader())
		{
			PdfStream2 result = this.ReadObject() as PdfStream2;
			if (result != null)
			{
				return result;
			}
		}
		this.position = saved;
		return null;
	}

	/// <summary>
	/// Reads the next object; null at the end of the data, on a keyword that is no value (such as
	/// endobj) and on a stray delimiter.
	/// </summary>
	public PdfObject ReadObject()
	{
		this.SkipWhiteSpaceAndComments();
		int c = this.ByteAt(this.position);
		if (c < 0)
		{
			return null;
		}
		if (c == 47)
		{
			this.position++;
			return new PdfName(this.ReadNameText());
		}
		if (c == 40)
		{
			this.position++;
			return this.MakeString(this.ReadLiteralBytes(), false);
		}
		if (c == 60)
		{
			if (this.ByteAt(this.position + 1) == 60)
			{
				this.position += 2;
				PdfDictionary2 dictionary = this.ReadDictionaryBody();
				return this.ReadStreamAfter(dictionary);
			}
			this.position++;
			return this.MakeString(this.ReadHexBytes(), true);
		}
		if (c == 91)
		{
			this.position++;
			PdfArray array = new PdfArray();
			while (true)
			{
				this.SkipWhiteSpaceAndComments();
				int next = this.ByteAt(this.position);
				if (next == 93)
				{
					this.position++;
					break;
				}
				if (next < 0)
				{
					break;
				}
				PdfObject item = this.ReadObject();
				if (item == null)
				{
					// A token that is no value is skipped so the array can go on.
					this.position++;
					continue;
				}
				array.Add(item);
			}
			return array;
		}
		if (c == 43 || c == 45 || c == 46 || (c >= 48 && c <= 57))
		{
			return this.ReadNumberOrReference();
		}
		if (IsDelimiter(c))
		{
			return null;
		}
		string keyword = this.ReadToken();
		if (keyword == "true")
		{
			return new PdfBoolean(true);
		}
		if (keyword == "false")
		{
			return new PdfBoolean(false);
		}
		if (keyword == "null")
		{
			return new DataEmpty();
		}
		return null;
	}

	private bool ReadObjectHeader()
	{
		bool ok;
		this.ReadInteger(out ok);
		if (!ok)
		{
			return false;
		}
		this.ReadInteger(out ok);
		if (!ok)
		{
			return false;
		}
		this.SkipWhiteSpaceAndComments();
		return this.MatchKeyword("obj");
	}

	private PdfDictionary2 ReadDictionaryBody()
	{
		PdfDictionary2 dictionary = new PdfDictionary2();
		while (true)
		{
			this.SkipWhiteSpaceAndComments();
			int c = this.ByteAt(this.position);
			if (c < 0)
			{
				break;
			}
			if (c == 62 && this.ByteAt(this.position + 1) == 62)
			{
				this.position += 2;
				break;
			}
			if (c != 47)
			{
				// Anything but a name where a key belongs is skipped.
				this.position++;
				continue;
			}
			this.position++;
			string key = this.ReadNameText();
			PdfObject value = this.ReadObject();
			if (value != null && !(value is DataEmpty))
			{
				dictionary.Set(key, value);
			}
		}
		return dictionary;
	}

	/// <summary>
	/// A dictionary followed by the keyword stream becomes a PdfStream2. The data runs for Length
	/// bytes when Length is right (followed by endstream), else up to the next endstream.
	/// </summary>
	private PdfObject ReadStreamAfter(PdfDictionary2 dictionary)
	{
		long saved = this.position;
		this.SkipWhiteSpaceAndComments();
		if (!this.MatchKeyword("stream"))
		{
			this.position = saved;
			return dictionary;
		}
		if (this.ByteAt(this.position) == 13)
		{
			this.position++;
		}
		if (this.ByteAt(this.position) == 10)
		{
			this.position++;
		}
		long start = this.position;
		long length = -1L;
		PdfObject lengthValue = dictionary["Length"];
		PdfNumber number = lengthValue as PdfNumber;
		if (lengthValue is PdfReference)
		{
			number = (lengthValue as PdfReference).Resolve() as PdfNumber;
		}
		if (number != null)
		{
			length = (long)number.GetValue();
		}
		if (length < 0L || start + length > this.Length || !this.EndStreamFollows(start + length))
		{
			long end = this.Find("endstream", start, this.Length);
			if (end < 0L)
			{
				end = this.Length;
			}
			length = end - start;
			// The end of line before endstream belongs to the syntax, not to the data.
			if (length > 0L && this.ByteAt(start + length - 1) == 10)
			{
				length--;
			}
			if (length > 0L && this.ByteAt(start + length - 1) == 13)
			{
				length--;
			}
		}
		byte[] data = new byte[length];
		for (long i = 0L; i < length; i++)
		{
			data[i] = (byte)this.ByteAt(start + i);
		}
		this.position = start + length;
		this.SkipWhiteSpaceAndComments();
		this.MatchKeyword("endstream");
		if (this.encryption != null && this.currentNumber >= 0 && !this.IsPlainMetadata(dictionary))
		{
			data = this.encryption.Decrypt(data, data.Length, this.currentNumber, this.currentGeneration);
		}
		return new PdfStream2(dictionary, new MemoryStream(data));
	}

	private bool IsPlainMetadata(PdfDictionary2 dictionary)
	{
		PdfName type = dictionary["Type"] as PdfName;
		return type != null && type.GetValue() == "Metadata" && !this.encryption.EncryptMetadata;
	}

	private bool EndStreamFollows(long p)
	{
		while (IsWhiteSpace(this.ByteAt(p)))
		{
			p++;
		}
		return this.MatchesAt("endstream", p);
	}

	private PdfObject ReadNumberOrReference()
	{
		string token = this.ReadToken();
		int integer;
		if (int.TryParse(token, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out integer) && integer >= 0)
		{
			long saved = this.position;
			this.SkipWhiteSpaceAndComments();
			bool ok;
			int generation = this.ReadDigits(out ok);
			if (ok && generation >= 0)
			{
				this.SkipWhiteSpaceAndComments();
				if (this.MatchKeyword("R"))
				{
					return new PdfReference(this.table, integer);
				}
			}
			this.position = saved;
			return new PdfNumber(integer);
		}
		double value;
		if (double.TryParse(token, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
		{
			return new PdfNumber(value);
		}
		return new PdfNumber(0.0);
	}

	private PdfString MakeString(byte[] bytes, bool hex)
	{
		if (this.encryption != null && this.currentNumber >= 0)
		{
			bytes = this.encryption.Decrypt(bytes, bytes.Length, this.currentNumber, this.currentGeneration);
		}
		return new PdfString(bytes, hex);
	}

	/// <summary>
	/// Name characters up to white space or a delimiter, with #xx hex escapes undone; the bytes are
	/// read as UTF-8.
	/// </summary>
	private string ReadNameText()
	{
		List<byte> bytes = new List<byte>();
		while (true)
		{
			int c = this.ByteAt(this.position);
			if (c < 0 || IsWhiteSpace(c) || IsDelimiter(c))
			{
				break;
			}
			this.position++;
			if (c == 35)
			{
				int high = HexValue(this.ByteAt(this.position));
				int low = HexValue(this.ByteAt(this.position + 1));
				if (high >= 0 && low >= 0)
				{
					this.position += 2;
					bytes.Add((byte)(high * 16 + low));
					continue;
				}
			}
			bytes.Add((byte)c);
		}
		return Encoding.UTF8.GetString(bytes.ToArray());
	}

	/// <summary>
	/// A literal string after its "(": balanced parentheses, backslash escapes (\n \r \t \b \f,
	/// octal codes, escaped line ends) and end-of-line normalization to LF.
	/// </summary>
	private byte[] ReadLiteralBytes()
	{
		List<byte> bytes = new List<byte>();
		int depth = 1;
		while (true)
		{
			int c = this.ReadChar();
			if (c < 0)
			{
				break;
			}
			if (c == 40)
			{
				depth++;
			}
			else if (c == 41)
			{
				depth--;
				if (depth == 0)
				{
					break;
				}
			}
			else if (c == 13)
			{
				if (this.ByteAt(this.position) == 10)
				{
					this.position++;
				}
				c = 10;
			}
			else if (c == 92)
			{
				c = this.ReadChar();
				switch (c)
				{
					case 110:
						c = 10;
						break;
					case 114:
						c = 13;
						break;
					case 116:
						c = 9;
						break;
					case 98:
						c = 8;
						break;
					case 102:
						c = 12;
						break;
					case 13:
						if (this.ByteAt(this.position) == 10)
						{
							this.position++;
						}
						continue;
					case 10:
						continue;
					case -1:
						continue;
					default:
						if (c >= 48 && c <= 55)
						{
							int code = c - 48;
							for (int i = 0; i < 2; i++)
							{
								int next = this.ByteAt(this.position);
								if (next < 48 || next > 55)
								{
									break;
								}
								code = code * 8 + next - 48;
								this.position++;
							}
							c = code & 255;
						}
						break;
				}
			}
			bytes.Add((byte)c);
		}
		return bytes.ToArray();
	}

	/// <summary>
	/// A hex string after its "&lt;": digits up to "&gt;", white space skipped, an odd last digit
	/// followed by 0.
	/// </summary>
	private byte[] ReadHexBytes()
	{
		List<byte> bytes = new List<byte>();
		int high = -1;
		while (true)
		{
			int c = this.ReadChar();
			if (c < 0 || c == 62)
			{
				break;
			}
			int digit = HexValue(c);
			if (digit < 0)
			{
				continue;
			}
			if (high < 0)
			{
				high = digit;
			}
			else
			{
				bytes.Add((byte)(high * 16 + digit));
				high = -1;
			}
		}
		if (high >= 0)
		{
			bytes.Add((byte)(high * 16));
		}
		return bytes.ToArray();
	}

	private string ReadToken()
	{
		StringBuilder text = new StringBuilder();
		while (true)
		{
			int c = this.ByteAt(this.position);
			if (c < 0 || IsWhiteSpace(c) || IsDelimiter(c))
			{
				break;
			}
			text.Append((char)c);
			this.position++;
		}
		if (text.Length == 0 && this.ByteAt(this.position) >= 0)
		{
			this.position++;
		}
		return text.ToString();
	}

	private int ReadDigits(out bool ok)
	{
		long saved = this.position;
		bool negative = false;
		int c = this.ByteAt(this.position);
		if (c == 43 || c == 45)
		{
			negative = c == 45;
			this.position++;
		}
		long value = 0L;
		int digits = 0;
		while (true)
		{
			c = this.ByteAt(this.position);
			if (c < 48 || c > 57)
			{
				break;
			}
			value = value * 10L + (c - 48);
			digits++;
			this.position++;
		}
		ok = digits > 0;
		if (!ok)
		{
			this.position = saved;
			return 0;
		}
		return (int)(negative ? -value : value);
	}

	private void SkipWhiteSpaceAndComments()
	{
		while (true)
		{
			int c = this.ByteAt(this.position);
			if (IsWhiteSpace(c))
			{
				this.position++;
				continue;
			}
			if (c == 37)
			{
				while (c >= 0 && c != 10 && c != 13)
				{
					this.position++;
					c = this.ByteAt(this.position);
				}
				continue;
			}
			return;
		}
	}

	private bool IsTokenEnd(int c)
	{
		return c < 0 || IsWhiteSpace(c) || IsDelimiter(c);
	}

	private bool MatchesAt(string text, long p)
	{
		for (int i = 0; i < text.Length; i++)
		{
			if (this.ByteAt(p + i) != text[i])
			{
				return false;
			}
		}
		return true;
	}

	private static int HexValue(int c)
	{
		if (c >= 48 && c <= 57)
		{
			return c - 48;
		}
		if (c >= 65 && c <= 70)
		{
			return c - 55;
		}
		if (c >= 97 && c <= 102)
		{
			return c - 87;
		}
		return -1;
	}

	/// <summary>
	/// The byte at an absolute position, or -1 outside the data. A miss loads the window around
	/// the position, so scans backwards from the end stay buffered as well.
	/// </summary>
	private int ByteAt(long p)
	{
		if (p < 0L)
		{
			return -1;
		}
		if (p < this.bufferStart || p >= this.bufferStart + this.bufferCount)
		{
			if (p >= this.stream.Length)
			{
				return -1;
			}
			long start = System.Math.Max(0L, p - this.buffer.Length / 2);
			this.stream.Position = start;
			int count = 0;
			int read;
			while (count < this.buffer.Length && (read = this.stream.Read(this.buffer, count, this.buffer.Length - count)) > 0)
			{
				count += read;
			}
			this.bufferStart = start;
			this.bufferCount = count;
			if (p >= start + count)
			{
				return -1;
			}
		}
		return this.buffer[p - this.bufferStart];
	}
}
