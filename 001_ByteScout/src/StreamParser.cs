/*
 * Reads an audio file from a path or a stream, or wraps an existing PdfStream, and fills a
 * PdfStream whose dictionary carries format fields and whose content holds the sample bytes. Parse
 * chooses one of three parsers from the first four bytes, and ParseForm then chooses between two
 * more from a second tag. Each parser copies header numbers and names into target.Dictionary and
 * writes the data it finds to target.GetContentStream(). The FORM-based parsers pass each size and
 * count field through ReverseBytes before BitConverter reads it, while ParseRiff and ParseSnd read
 * their fields in host order. Width, Scale, BitDepth and Profile then read values back from the
 * filled dictionary.
 */
using System.IO;
using Bytescout.PDF;

internal sealed class StreamParser
{
	private readonly PdfStream content;

	public float Width
	{
		get
		{
			// Returns 8000 when the entry is absent or is not a PdfNumber, and otherwise returns
			// the stored number cast to float.
			return ((!(content.Dictionary[ResourceStrings.DecodeString("", 59385)] is PdfNumber number)) ? 8000f : ((float)number.GetValue()));
		}
		internal set
		{
			content.Dictionary.Set(ResourceStrings.DecodeString("", 61815), new PdfNumber(value));
		}
	}

	public int Scale
	{
		get
		{
			// Defaults to 1 when the entry is absent or is not a PdfNumber. The int cast truncates
			// a fractional stored value, so 2.7 reads as 2.
			return (!(content.Dictionary[ResourceStrings.DecodeString("", 60766)] is PdfNumber number)) ? 1 : ((int)number.GetValue());
		}
		internal set
		{
			content.Dictionary.Set(ResourceStrings.DecodeString("", 60651), new PdfNumber(value));
		}
	}

	public int BitDepth
	{
		get
		{
			// Defaults to 8, the same width that ParseRiff assumes until it has read a format
			// chunk.
			return (!(content.Dictionary[ResourceStrings.DecodeString("", 63045)] is PdfNumber number)) ? 8 : ((int)number.GetValue());
		}
		internal set
		{
			content.Dictionary.Set(ResourceStrings.DecodeString("", 62212), new PdfNumber(value));
		}
	}

	/// <summary>
	/// The stored entry goes through NameToAlignment, and an absent or non-name entry reaches the
	/// converter as null.
	/// </summary>
	public Alignment2 Profile => AnnotationConverters.NameToAlignment(content.Dictionary[ResourceStrings.DecodeString("", 60208)] as PdfName);

	public StreamParser(string path)
	{
		// The file is opened read-only and is closed once Parse has filled content.
		FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
		content = new PdfStream();
		Parse(fileStream, content);
		fileStream.Close();
	}

	public StreamParser(Stream stream)
	{
		content = new PdfStream();
		// The stream is rewound first because Parse expects the signature at offset zero, and the
		// parsers also seek to absolute offsets such as 12. The stream therefore has to be
		// seekable, and it is left open for the caller.
		stream.Position = 0L;
		Parse(stream, content);
	}

	internal StreamParser(PdfStream stream)
	{
		// Wraps an already built stream without parsing it, so the properties read whatever its
		// dictionary already holds.
		content = stream;
	}

	internal PdfStream GetContent()
	{
		return content;
	}

	private void Parse(Stream input, PdfStream target)
	{
		byte[] header = new byte[4];
		input.Read(header, 0, header.Length);
		string signature = AsciiHelper.ToAsciiString(header);
		// Any signature other than the three compared here ends parsing with
		// UnsupportedFormatException, and target is left untouched.
		if (signature == ResourceStrings.DecodeString("", 62004))
		{
			ParseRiff(input, target);
		}
		else if (signature == ResourceStrings.DecodeString("", 59650))
		{
			ParseSnd(input, target);
		}
		else if (signature == ResourceStrings.DecodeString("", 61608))
		{
			ParseForm(input, target);
		}
		else
		{
			throw new UnsupportedFormatException();
		}
	}

	private void ParseForm(Stream input, PdfStream target)
	{
		// The four bytes after the signature are read and byte-reversed but never used. Only the
		// form-type tag that follows decides between ParseAiff and ParseAifc, and any other tag
		// throws.
		byte[] buffer = new byte[4];
		input.Read(buffer, 0, buffer.Length);
		ReverseBytes(buffer);
		input.Read(buffer, 0, buffer.Length);
		if (AsciiHelper.ToAsciiString(buffer) == ResourceStrings.DecodeString("", 59950))
		{
			ParseAiff(input, target);
		}
		else if (AsciiHelper.ToAsciiString(buffer) == ResourceStrings.DecodeString("", 58918))
		{
			ParseAifc(input, target);
		}
		else
		{
			throw new UnsupportedFormatException();
		}
	}

	private void ParseAiff(Stream input, PdfStream target)
	{
		byte[] buffer = new byte[4];
		// This name entry is written before any validation, so a target that throws later may
		// already carry it.
		target.Dictionary.Set(ResourceStrings.DecodeString("", 61817), new PdfName(ResourceStrings.DecodeString("", 60646)));
		input.Read(buffer, 0, buffer.Length);
		if (AsciiHelper.ToAsciiString(buffer) != ResourceStrings.DecodeString("", 58618))
		{
			throw new UnsupportedFormatException();
		}
		// Skips the chunk's four-byte size. The fields below are read at fixed positions: a
		// two-byte count, four skipped bytes, a two-byte sample size and a ten-byte extended
		// float, 18 bytes in all.
		input.Position += 4L;
		byte[] fieldBuffer = new byte[2];
		input.Read(fieldBuffer, 0, fieldBuffer.Length);
		ReverseBytes(fieldBuffer);
		target.Dictionary.Set(ResourceStrings.DecodeString("", 60171), new PdfNumber(System.BitConverter.ToInt16(fieldBuffer, 0)));
		input.Position += 4L;
		input.Read(fieldBuffer, 0, fieldBuffer.Length);
		ReverseBytes(fieldBuffer);
		int sampleSize = System.BitConverter.ToInt16(fieldBuffer, 0);
		target.Dictionary.Set(ResourceStrings.DecodeString("", 62060), new PdfNumber(sampleSize));
		fieldBuffer = new byte[10];
		input.Read(fieldBuffer, 0, fieldBuffer.Length);
		// The ten bytes are not reversed, so FromExtendedFloat receives them in file order.
		target.Dictionary.Set(ResourceStrings.DecodeString("", 59430), new PdfNumber((float)ByteConverter.FromExtendedFloat(fieldBuffer)));
		// The next chunk id is read straight after those 18 bytes, so any other chunk placed
		// between them fails this check.
		input.Read(buffer, 0, buffer.Length);
		if (AsciiHelper.ToAsciiString(buffer) != ResourceStrings.DecodeString("", 58847))
		{
			throw new UnsupportedFormatException();
		}
		input.Read(buffer, 0, buffer.Length);
		ReverseBytes(buffer);
		int dataSize = System.BitConverter.ToInt32(buffer, 0);
		// CheckChunkSize bounds the size by the whole stream length, which also caps the array
		// allocated below.
		CheckChunkSize(input, dataSize);
		input.Read(buffer, 0, buffer.Length);
		ReverseBytes(buffer);
		int dataOffset = System.BitConverter.ToInt32(buffer, 0);
		CheckChunkSize(input, dataOffset);
		// The third four-byte field is read and reversed only to move past it.
		input.Read(buffer, 0, buffer.Length);
		ReverseBytes(buffer);
		// Skips dataOffset bytes, then copies dataSize bytes into the content stream unchanged.
		input.Position += dataOffset;
		byte[] data = new byte[dataSize];
		input.Read(data, 0, data.Length);
		target.GetContentStream().Write(data, 0, data.Length);
	}

	private void ParseAifc(Stream input, PdfStream target)
	{
		byte[] buffer = new byte[4];
		input.Read(buffer, 0, buffer.Length);
		if (AsciiHelper.ToAsciiString(buffer) != ResourceStrings.DecodeString("", 60180))
		{
			throw new UnsupportedFormatException();
		}
		input.Read(buffer, 0, buffer.Length);
		ReverseBytes(buffer);
		int commSize = System.BitConverter.ToInt32(buffer, 0);
		CheckChunkSize(input, commSize);
		// chunkEnd is measured from just after the size field, so the seek further down skips any
		// bytes in this chunk beyond the fixed fields.
		long chunkEnd = commSize + input.Position;
		byte[] fieldBuffer = new byte[2];
		input.Read(fieldBuffer, 0, fieldBuffer.Length);
		ReverseBytes(fieldBuffer);
		int channels = System.BitConverter.ToInt16(fieldBuffer, 0);
		target.Dictionary.Set(ResourceStrings.DecodeString("", 61558), new PdfNumber(channels));
		input.Position += 4L;
		input.Read(fieldBuffer, 0, fieldBuffer.Length);
		ReverseBytes(fieldBuffer);
		int sampleSize = System.BitConverter.ToInt16(fieldBuffer, 0);
		target.Dictionary.Set(ResourceStrings.DecodeString("", 62080), new PdfNumber(sampleSize));
		fieldBuffer = new byte[10];
		input.Read(fieldBuffer, 0, fieldBuffer.Length);
		target.Dictionary.Set(ResourceStrings.DecodeString("", 58924), new PdfNumber((float)ByteConverter.FromExtendedFloat(fieldBuffer)));
		input.Read(buffer, 0, buffer.Length);
		// Three tags each set the same key, and a tag that matches none of them leaves the key
		// unset. The first tag takes effect only with two or more channels.
		if (AsciiHelper.ToAsciiString(buffer) == ResourceStrings.DecodeString("", 57516) && channels >= 2)
		{
			target.Dictionary.Set(ResourceStrings.DecodeString("", 57346), new PdfName(ResourceStrings.DecodeString("", 59045)));
		}
		if (AsciiHelper.ToAsciiString(buffer) == ResourceStrings.DecodeString("", 61189))
		{
			target.Dictionary.Set(ResourceStrings.DecodeString("", 57346), new PdfName(ResourceStrings.DecodeString("", 60889)));
		}
		if (AsciiHelper.ToAsciiString(buffer) == ResourceStrings.DecodeString("", 61493))
		{
			target.Dictionary.Set(ResourceStrings.DecodeString("", 57346), new PdfName(ResourceStrings.DecodeString("", 59833)));
		}
		input.Position = chunkEnd;
		input.Read(buffer, 0, buffer.Length);
		if (AsciiHelper.ToAsciiString(buffer) != ResourceStrings.DecodeString("", 62296))
		{
			throw new UnsupportedFormatException();
		}
		input.Read(buffer, 0, buffer.Length);
		ReverseBytes(buffer);
		int dataSize = System.BitConverter.ToInt32(buffer, 0);
		CheckChunkSize(input, dataSize);
		input.Read(buffer, 0, buffer.Length);
		ReverseBytes(buffer);
		int dataOffset = System.BitConverter.ToInt32(buffer, 0);
		CheckChunkSize(input, dataOffset);
		input.Read(buffer, 0, buffer.Length);
		ReverseBytes(buffer);
		input.Position += dataOffset;
		byte[] data = new byte[dataSize];
		input.Read(data, 0, data.Length);
		target.GetContentStream().Write(data, 0, data.Length);
	}

	private void ParseSnd(Stream input, PdfStream target)
	{
		byte[] buffer = new byte[4];
		// Jumps to absolute offset 12, so offsets 4 through 11 are never read. The fields here
		// reach BitConverter without ReverseBytes and are therefore read in host order.
		input.Position = 12L;
		input.Read(buffer, 0, buffer.Length);
		int encoding = System.BitConverter.ToInt32(buffer, 0);
		// Only encodings 0, 1 and 27 set this name. Any other value leaves the key absent, and
		// parsing continues.
		switch (encoding)
		{
		case 0:
			target.Dictionary.Set(ResourceStrings.DecodeString("", 63477), new PdfName(ResourceStrings.DecodeString("", 57366)));
			break;
		case 1:
			target.Dictionary.Set(ResourceStrings.DecodeString("", 63477), new PdfName(ResourceStrings.DecodeString("", 59988)));
			break;
		case 27:
			target.Dictionary.Set(ResourceStrings.DecodeString("", 63477), new PdfName(ResourceStrings.DecodeString("", 62799)));
			break;
		}
		input.Read(buffer, 0, buffer.Length);
		target.Dictionary.Set(ResourceStrings.DecodeString("", 57518), new PdfNumber(System.BitConverter.ToInt32(buffer, 0)));
		input.Read(buffer, 0, buffer.Length);
		int channels = System.BitConverter.ToInt32(buffer, 0);
		target.Dictionary.Set(ResourceStrings.DecodeString("", 61356), new PdfNumber(channels));
		// The content stream is sized to the whole input length. The read then starts at offset
		// 24, just past the channel field (12 + 4 + 4 + 4), and copies the rest of the file from
		// there.
		target.GetContentStream().SetLength(input.Length);
		input.Read(target.GetContentStream().GetBuffer(), 0, target.GetContentStream().GetBuffer().Length);
	}

	private void ParseRiff(Stream input, PdfStream target)
	{
		byte[] buffer = new byte[4];
		// Stays 8 until a format chunk is read, so a data chunk met first is copied without byte
		// swapping.
		int bitsPerSample = 8;
		// Offset 12 lies past the four-byte signature, a four-byte size and a four-byte form tag.
		// The loop stops after two recognized chunks or at the end of the stream.
		input.Position = 12L;
		int count = 0;
		while (count < 2 && input.Position < input.Length)
		{
			input.Read(buffer, 0, buffer.Length);
			string chunkId = AsciiHelper.ToAsciiString(buffer);
			if (chunkId == ResourceStrings.DecodeString("", 58135))
			{
				input.Read(buffer, 0, buffer.Length);
				CheckChunkSize(input, System.BitConverter.ToInt32(buffer, 0));
				long chunkEnd = input.Position + System.BitConverter.ToInt32(buffer, 0);
				input.Read(buffer, 0, buffer.Length);
				// One four-byte read holds two shorts: the format tag in bytes 0 and 1 and the
				// channel count in bytes 2 and 3.
				short formatTag = System.BitConverter.ToInt16(buffer, 0);
				int channels = System.BitConverter.ToInt16(buffer, 2);
				target.Dictionary.Set(ResourceStrings.DecodeString("", 60277), new PdfNumber(channels));
				input.Read(buffer, 0, buffer.Length);
				target.Dictionary.Set(ResourceStrings.DecodeString("", 61468), new PdfNumber(System.BitConverter.ToInt32(buffer, 0)));
				// The first of these two reads is discarded. Bits per sample come from bytes 2 and
				// 3 of the second read, which sit 14 bytes into the chunk body.
				input.Read(buffer, 0, buffer.Length);
				input.Read(buffer, 0, buffer.Length);
				bitsPerSample = System.BitConverter.ToInt16(buffer, 2);
				target.Dictionary.Set(ResourceStrings.DecodeString("", 62185), new PdfNumber(bitsPerSample));
				// Tags 6 and 7 always set the name, tag 1 sets it only with two or more channels,
				// and any other tag sets nothing.
				switch (formatTag)
				{
				case 6:
					target.Dictionary.Set(ResourceStrings.DecodeString("", 59532), new PdfName(ResourceStrings.DecodeString("", 61282)));
					break;
				case 7:
					target.Dictionary.Set(ResourceStrings.DecodeString("", 59532), new PdfName(ResourceStrings.DecodeString("", 58961)));
					break;
				case 1:
					if (channels >= 2)
					{
						target.Dictionary.Set(ResourceStrings.DecodeString("", 59532), new PdfName(ResourceStrings.DecodeString("", 58324)));
					}
					break;
				}
				// Seeking to chunkEnd skips any bytes in the format chunk beyond the 16 that were
				// read.
				input.Position = chunkEnd;
				count++;
				continue;
			}
			// An unrecognized id advances the position only by the four bytes just read. The scan
			// therefore steps through the file four bytes at a time until it meets a known id.
			if (!(chunkId == ResourceStrings.DecodeString("", 60597)))
			{
				continue;
			}
			input.Read(buffer, 0, buffer.Length);
			CheckChunkSize(input, System.BitConverter.ToInt32(buffer, 0));
			long dataEnd = input.Position + System.BitConverter.ToInt32(buffer, 0);
			byte[] data = new byte[System.BitConverter.ToInt32(buffer, 0)];
			input.Read(data, 0, data.Length);
			// Samples wider than eight bits have their bytes reversed one sample at a time. At 16
			// bits, bytesPerSample is 2 and the pair 0x34 0x12 is written as 0x12 0x34. A trailing
			// partial sample is dropped, so 5 bytes at 16 bits yield 4.
			if (bitsPerSample > 8)
			{
				int bytesPerSample = bitsPerSample / 8;
				for (int i = 0; i + bytesPerSample <= data.Length; i += bytesPerSample)
				{
					for (int j = 0; j < bytesPerSample; j++)
					{
						target.GetContentStream().WriteByte(data[i + bytesPerSample - 1 - j]);
					}
				}
			}
			else
			{
				target.GetContentStream().Write(data, 0, data.Length);
			}
			count++;
			input.Position = dataEnd;
		}
		// Any two recognized chunks, of either kind, satisfy this check, and a file that reaches
		// its end with fewer throws.
		if (count != 2)
		{
			throw new UnsupportedFormatException();
		}
	}

	private static void CheckChunkSize(Stream input, long size)
	{
		// Rejects a negative size or one larger than the whole stream. In a 1000-byte stream, a
		// size of 1000 passes and 1001 throws.
		if (size < 0 || size > input.Length)
		{
			throw new UnsupportedFormatException();
		}
	}

	private void ReverseBytes(byte[] bytes)
	{
		// Reverses the array in place, so {1, 2, 3, 4} becomes {4, 3, 2, 1}. With an odd length,
		// the middle byte stays where it is.
		for (int i = 0; i < bytes.Length / 2; i++)
		{
			byte b = bytes[i];
			bytes[i] = bytes[bytes.Length - i - 1];
			bytes[bytes.Length - i - 1] = b;
		}
	}
}
