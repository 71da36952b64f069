using System.IO;

/// <summary>
/// PDF stream: a dictionary and its data. The data is kept as read (still filtered) until
/// Decode runs; on writing, Length is set from the bytes actually written.
/// </summary>
internal class PdfStream2 : PdfObject
{
	private static readonly byte[] StreamKeyword = new byte[] { 10, 115, 116, 114, 101, 97, 109, 10 };

	private static readonly byte[] EndStreamKeyword = new byte[] { 10, 101, 110, 100, 115, 116, 114, 101, 97, 109 };

	private PdfDictionary2 dictionary;

	private MemoryStream data;

	/// <summary>
	/// -1 means not yet registered in a RecordTable.
	/// </summary>
	private int objectNumber = -1;

	public PdfStream2()
	{
		this.dictionary = new PdfDictionary2();
		this.data = new MemoryStream();
	}

	/// <summary>
	/// The data is copied from the stream's start into a stream of its own.
	/// </summary>
	public PdfStream2(PdfDictionary2 dictionary, Stream data)
	{
		this.dictionary = dictionary;
		this.data = new MemoryStream();
		if (data != null)
		{
			data.Position = 0L;
			data.CopyTo(this.data);
			this.data.Position = 0L;
		}
	}

	public PdfDictionary2 Dictionary
	{
		get
		{
			return this.dictionary;
		}
		set
		{
			this.dictionary = value;
		}
	}

	public int ObjectNumber
	{
		get
		{
			return this.objectNumber;
		}
		set
		{
			this.objectNumber = value;
		}
	}

	public MemoryStream GetData()
	{
		return this.data;
	}

	/// <summary>
	/// Undoes the filters from the first on, as long as they are FlateDecode, ASCIIHexDecode,
	/// ASCII85Decode or RunLengthDecode, and removes the undone ones from Filter and DecodeParms.
	/// Image filters (DCTDecode, JPXDecode, CCITTFaxDecode, JBIG2Decode) and LZWDecode are left on
	/// the data.
	/// </summary>
	public void Decode()
	{
		PdfObject filter = this.dictionary["Filter"];
		if (filter == null)
		{
			return;
		}
		PdfArray filters = filter as PdfArray;
		int count = filters != null ? filters.Count : 1;
		int done = 0;
		while (done < count)
		{
			PdfName name = (filters != null ? filters[done] : filter) as PdfName;
			if (name == null)
			{
				break;
			}
			MemoryStream decoded;
			switch (name.GetValue())
			{
				case "FlateDecode":
				case "Fl":
					decoded = ZlibHelper.Inflate(this.data, this.GetDecodeParms(done));
					break;
				case "ASCIIHexDecode":
				case "AHx":
					this.data.Position = 0L;
					decoded = HexCopier.ReadAll(this.data);
					break;
				case "ASCII85Decode":
				case "A85":
					this.data.Position = 0L;
					decoded = Ascii85Copier.ReadAll(this.data);
					break;
				case "RunLengthDecode":
				case "RL":
					decoded = DecodeRunLength(this.data);
					break;
				default:
					decoded = null;
					break;
			}
			if (decoded == null)
			{
				break;
			}
			this.data = decoded;
			this.data.Position = 0L;
			done++;
		}
		if (done == 0)
		{
			return;
		}
		if (done == count)
		{
			this.dictionary.Remove("Filter");
			this.dictionary.Remove("DecodeParms");
			return;
		}
		PdfArray leftFilters = new PdfArray();
		PdfArray parms = this.dictionary["DecodeParms"] as PdfArray;
		PdfArray leftParms = new PdfArray();
		for (int i = done; i < count; i++)
		{
			leftFilters.Add(filters[i]);
			if (parms != null && parms[i] != null)
			{
				leftParms.Add(parms[i]);
			}
		}
		this.dictionary.Set("Filter", leftFilters);
		if (parms != null)
		{
			this.dictionary.Set("DecodeParms", leftParms);
		}
	}

	/// <summary>
	/// Writes the dictionary with its Length, then the data between "stream" and "endstream".
	/// In Compressed mode a stream with no Filter is deflated on the way out (the stream itself is
	/// left as it is); with an encryption the written bytes are encrypted with the key of the
	/// object being written.
	/// </summary>
	public void Write(PdfWriteContext context)
	{
		MemoryStream content = this.data;
		bool compressed = false;
		if (context.Context == DocumentRenderMode.Compressed && this.dictionary["Filter"] == null && this.data.Length > 0)
		{
			content = context.Buffer ?? new MemoryStream();
			content.SetLength(0L);
			ZlibHelper.Deflate(this.data, content);
			this.dictionary.Set("Filter", new PdfName("FlateDecode"));
			compressed = true;
		}
		byte[] bytes = content.GetBuffer();
		int length = (int)content.Length;
		if (context.Encryption != null)
		{
			bytes = context.Encryption.Encrypt(bytes, length, context.ObjectNumber);
			length = bytes.Length;
		}
		this.dictionary.Set("Length", new PdfNumber(length));
		this.dictionary.Write(context);
		context.Output.Write(StreamKeyword, 0, StreamKeyword.Length);
		context.Output.Write(bytes, 0, length);
		context.Output.Write(EndStreamKeyword, 0, EndStreamKeyword.Length);
		if (compressed)
		{
			this.dictionary.Remove("Filter");
		}
	}

	/// <summary>
	/// Registers this stream in the table once, then walks the values of its dictionary; an
	/// ObjectNumber other than -1 means it is already registered, which also stops cycles.
	/// </summary>
	public void Accept(RecordTable table)
	{
		if (this.objectNumber != -1)
		{
			return;
		}
		CellEntry entry = new CellEntry(0, 0);
		entry.Value = this;
		table.Slots.Add(entry);
		this.objectNumber = table.Slots.Count - 1;
		string[] keys = this.dictionary.GetKeys();
		for (int i = 0; i < keys.Length; i++)
		{
			PdfObject value = this.dictionary[keys[i]];
			if (value != null)
			{
				value.Accept(table);
			}
		}
	}

	/// <summary>
	/// Copies the dictionary (shallow, see PdfDictionary2.Clone) and the data.
	/// </summary>
	public PdfObject Clone()
	{
		return new PdfStream2(this.dictionary.Clone() as PdfDictionary2, this.data);
	}

	public override string ToString()
	{
		return "stream";
	}

	private PdfDictionary2 GetDecodeParms(int index)
	{
		PdfObject parms = this.dictionary["DecodeParms"];
		if (parms is PdfDictionary2)
		{
			return index == 0 ? parms as PdfDictionary2 : null;
		}
		PdfArray array = parms as PdfArray;
		if (array != null)
		{
			return array[index] as PdfDictionary2;
		}
		return null;
	}

	/// <summary>
	/// A length byte 0..127 copies the next length + 1 bytes, 129..255 repeats the next byte
	/// 257 - length times, and 128 ends the data.
	/// </summary>
	private static MemoryStream DecodeRunLength(MemoryStream source)
	{
		byte[] input = source.ToArray();
		MemoryStream output = new MemoryStream();
		int i = 0;
		while (i < input.Length)
		{
			int length = input[i++];
			if (length == 128)
			{
				break;
			}
			if (length < 128)
			{
				int n = System.Math.Min(length + 1, input.Length - i);
				output.Write(input, i, n);
				i += n;
			}
			else if (i < input.Length)
			{
				for (int j = 0; j < 257 - length; j++)
				{
					output.WriteByte(input[i]);
				}
				i++;
			}
		}
		return output;
	}
}
