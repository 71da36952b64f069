/// <summary>
/// Rewrites a PDF by copying its source bytes to Output, swapping chosen stream objects for new
/// ones and moving the byte offsets recorded in the file to match. WriteDocument swaps many flagged
/// objects for a small Flate image, RewriteObject swaps one object for a given replacement, and
/// WriteBlankObject empties one object. Each method first scans the old object to find its end and
/// size change. Unless the document is Repaired, it then orders the xref sections by position, gets
/// shift and filler sizes from XrefStreamWriter2, and walks the source once, re-encoding xref
/// tables, xref streams, /Prev, /XRefStm and startxref. Document.InputStream's position is the
/// cursor that every step shares.
/// </summary>
internal class PdfRewriter : System.IDisposable
{
	/// <summary>
	/// Optional callback that the rewrite loops call about once every ten objects; when it is null
	/// the call is skipped.
	/// </summary>
	public ProgressHandler Progress;
	/// <summary>
	/// Receives the rewritten file in order from start to end; it is only written here, never
	/// sought or closed.
	/// </summary>
	public System.IO.Stream Output;
	/// <summary>
	/// Source document. Its InputStream is read and sought by every method, and its parsers
	/// (ReadDictionary, ReadObject, GetStreamLength, ReadStreamOfLength) move that same position,
	/// so each step depends on where the previous one left it.
	/// </summary>
	public PdfDocument Document;
	/// <summary>
	/// Pairs returned by XrefStreamWriter2: element [0] is a source position and [1] a byte count
	/// added to any offset lying above it. The entry at a section's index also sets the size of the
	/// filler written after that section. Each rewrite replaces the list.
	/// </summary>
	private System.Collections.Generic.List<long[]> shifts;

	public PdfRewriter(PdfDocument document, System.IO.Stream output)
	{
		this.Document = document;
		this.Output = output;
	}

	/// <summary>
	/// Only drops the progress callback; Output and the document's input stream stay open for the
	/// caller to close.
	/// </summary>
	public void Dispose()
	{
		this.Progress = null;
	}

	/// <summary>
	/// Tests whether the bytes just before the stream's current position spell text, and leaves the
	/// position where it was either way. The copy loops use it to stop right after the 'stream'
	/// keyword. Example: at position 10 after '....stream', it compares bytes 4 to 9 and returns
	/// true.
	/// </summary>
	private bool EndsWith(ref System.IO.MemoryStream stream, string text)
	{
		long position = stream.Position;
		// If fewer bytes than text have been written, there can be no match; this also keeps the
		// backward seek from going before the start.
		if (position < text.Length)
		{
			return false;
		}
		// The int cast fits MemoryStream, whose capacity is int-sized; every exit seeks back to
		// this saved position.
		int start = (int)stream.Position;
		byte[] bytes = PdfUtil.ToAsciiBytes(text);
		// Steps back by the encoded byte count, then compares forward one byte at a time.
		stream.Seek(-1 * bytes.Length, System.IO.SeekOrigin.Current);
		for (int i = 0; i < bytes.Length; i++)
		{
			if (bytes[i] != stream.ReadByte())
			{
				stream.Seek(start, System.IO.SeekOrigin.Begin);
				return false;
			}
		}
		stream.Seek(start, System.IO.SeekOrigin.Begin);
		return true;
	}

	/// <summary>
	/// Reads one source byte and turns end of input into EndOfStreamException. Without this, the
	/// keyword-scan loops would append the -1 from ReadByte as byte 255 forever instead of failing.
	/// </summary>
	private byte ReadSourceByte()
	{
		// Stream.ReadByte signals end of stream by returning -1, not by throwing.
		int value = this.Document.InputStream.ReadByte();
		if (value < 0)
		{
			throw new System.IO.EndOfStreamException();
		}
		return (byte)value;
	}

	/// <summary>
	/// Reads one source line including its terminator, keeping CR LF together as a pair; the xref
	/// table rewrite walks its entry lines with this.
	/// </summary>
	private System.IO.MemoryStream ReadLine()
	{
		System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
		byte current = this.ReadSourceByte();
		// Every byte before the first CR or LF goes into the line; running off the end throws
		// through ReadSourceByte.
		while (current != 13 && current != 10)
		{
			memoryStream.WriteByte(current);
			current = this.ReadSourceByte();
		}
		// The terminator is kept so the line can be written back byte for byte.
		memoryStream.WriteByte(current);
		// A following LF is absorbed whether the first terminator was CR or LF, so CR LF ends up
		// as one line ending.
		if (this.Document.InputStream.ReadByte() == 10)
		{
			memoryStream.WriteByte(10);
		}
		else
		{
			// Any other peeked byte is pushed back so that the next read starts with it.
			this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
		}
		return memoryStream;
	}

	/// <summary>
	/// String form of ReadLine: collects characters up to and including the first CR or LF, then
	/// absorbs a following LF. The space seed only starts the loop and is never appended.
	/// </summary>
	private string ReadLineText()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		char current = ' ';
		while (current != 13)
		{
			if (current == 10)
			{
				break;
			}
			// Convert.ToChar maps each byte value to the same code point; an end-of-stream -1 is
			// rejected by Convert.ToChar with an OverflowException.
			current = System.Convert.ToChar(this.Document.InputStream.ReadByte());
			stringBuilder.Append(current);
		}
		// A following LF is appended as '\n'; any other byte is stepped back over.
		if (System.Convert.ToChar(this.Document.InputStream.ReadByte()) == 10)
		{
			stringBuilder.Append('\n');
		}
		else
		{
			this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Applies the PNG Up predictor (row tag 2) to data laid out in rows of columns bytes, the byte
	/// layout used for xref streams whose /Predictor is 10 or more. Example: columns 3 and data 1 2
	/// 3 1 3 5 give 2 1 2 3 2 0 1 2.
	/// </summary>
	public static System.IO.MemoryStream EncodeUpPredictor(byte[] data, uint columns)
	{
		System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
		// previousRow holds the last raw row emitted, starting with the first row.
		byte[] previousRow = new byte[(int)columns];
		byte[] row = new byte[(int)columns];
		// The first row is written unchanged, because Up against an implied all-zero row equals
		// the raw bytes; data shorter than one row makes Array.Copy throw.
		System.Array.Copy(data, 0, previousRow, 0, (int)columns);
		memoryStream.WriteByte(2);
		memoryStream.Write(previousRow, 0, (int)columns);
		uint offset = columns;
		// Each pass consumes one whole row; a trailing partial row makes Array.Copy throw, so data
		// length has to be a multiple of columns.
		while (offset < (uint)data.Length)
		{
			System.Array.Clear(row, 0, (int)columns);
			System.Array.Copy(data, (int)offset, row, 0, (int)columns);
			for (int i = 0; i < (long)(ulong)columns; i++)
			{
				// Byte subtraction wraps modulo 256, so 1 minus 3 stores 254.
				row[i] -= previousRow[i];
			}
			for (int j = 0; j < (long)(ulong)columns; j++)
			{
				// Adding the difference back turns previousRow into the current raw row, ready to
				// predict the next one.
				previousRow[j] += row[j];
			}
			memoryStream.WriteByte(2);
			memoryStream.Write(row, 0, (int)columns);
			offset += columns;
		}
		return memoryStream;
	}

	/// <summary>
	/// Replaces each object whose flag is set with a Flate image built from a 5x5 bitmap, then
	/// copies the rest of the source and adjusts xref data unless the document is Repaired. flags
	/// is indexed alongside objects, so it must be at least as long.
	/// </summary>
	public void WriteDocument(System.Collections.Generic.List<StreamObject> objects, bool[] flags)
	{
		// Footer shared by every replacement; its length is part of each size calculation.
		string footer = "\nendstream\nendobj";
		int count = 0;
		// One 5x5 bitmap feeds every encoder; nothing is drawn on it here, and the encoders are
		// set to a white background with no scaling.
		System.Drawing.Bitmap image = new System.Drawing.Bitmap(5, 5);
		// Each record is [start offset, end offset, the source's Generation value used as the
		// header number, size change]. It is sorted below and read by every offset adjustment.
		System.Collections.Generic.List<long[]> replaced = new System.Collections.Generic.List<long[]>();
		// Looks up a source object from that Generation value; Dictionary.Add throws if two
		// flagged objects share one.
		System.Collections.Generic.Dictionary<long, StreamObject> byNumber = new System.Collections.Generic.Dictionary<long, StreamObject>();
		for (int i = 0; i < objects.Count; i++)
		{
			if (flags[i])
			{
				// Fires on the 1st, 11th, 21st flagged object and so on, because the
				// post-increment tests the count before it grows.
				if (count++ % 10 == 0 && this.Progress != null)
				{
					this.Progress();
				}
				StreamObject source = objects[i];
				// ObjectNumber is used as the object's byte offset in the source, where the scan
				// below begins.
				long offset = source.ObjectNumber;
				// Built here only to measure the new object's size; the same encoding is rebuilt
				// when the bytes are written.
				StreamObject encoded = new PdfImageEncoder(image, PdfImageEncoder.ImageFilter.FLATE)
				{
					Scaled = false,
					BackgroundColor = System.Drawing.Color.White,
					PreserveAspect = false
				}.BuildFromRawPixels(source, this.Document, 5, 5);
				// Total bytes the replacement takes: header, encoded data and footer, matching
				// what the write passes emit.
				int length = (source.Generation.ToString() + " 0 obj\n" + encoded.Dictionary.ToString() + "\nstream\n").Length + encoded.Data.Length + footer.Length;
				// Declared data length from the old dictionary, used to jump over the old stream
				// data without scanning it.
				int dataLength = this.Document.GetStreamLength(source.Dictionary);
				this.Document.InputStream.Seek(offset, System.IO.SeekOrigin.Begin);
				// Skips the 'N G obj' prefix up to the first '<' so ReadDictionary starts at the
				// dictionary opener.
				while (System.Convert.ToChar(this.Document.InputStream.ReadByte()) != '<')
				{
				}
				this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
				// Parses and discards the dictionary; only the stream position it leaves matters.
				this.Document.ReadDictionary();
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
				// Moves just past the 'stream' keyword, then through the LF after it, which is
				// where the stream data begins.
				while (!PdfUtil.StreamEndsWith(ref memoryStream, "stream"))
				{
					memoryStream.WriteByte(this.ReadSourceByte());
				}
				while (!PdfUtil.StreamEndsWith(ref memoryStream, "\n"))
				{
					memoryStream.WriteByte(this.ReadSourceByte());
				}
				// Jumps over the old data by its declared length, then scans forward to 'endobj'.
				this.Document.InputStream.Seek(dataLength, System.IO.SeekOrigin.Current);
				memoryStream = new System.IO.MemoryStream();
				while (!PdfUtil.StreamEndsWith(ref memoryStream, "endobj"))
				{
					memoryStream.WriteByte(this.ReadSourceByte());
				}
				// end is the first byte after 'endobj'; any line break after it stays in the
				// source and is copied unchanged.
				long end = (int)this.Document.InputStream.Position;
				memoryStream.Close();
				// Positive when the replacement is longer than the old object. Example: an old
				// object at 480..1200 (720 bytes) replaced by 300 bytes gives -420.
				int delta = length - (int)(end - offset);
				replaced.Add(new long[]
				{
					offset,
					end,
					source.Generation,
					delta
				});
				byNumber.Add(source.Generation, source);
			}
		}
		// Sorted by start offset so the copy passes can walk the source once, from front to back.
		replaced.Sort(new PdfRewriter.OffsetComparer());
		// Repaired documents, and runs with nothing flagged, take a plain splice: copy, skip,
		// write. Cross-reference data is copied unchanged, and with an empty list the whole file
		// is copied as is.
		if (this.Document.Repaired || replaced.Count < 1)
		{
			int index = 0;
			this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
			while (index < replaced.Count)
			{
				if (index % 10 == 0 && this.Progress != null)
				{
					this.Progress();
				}
				long[] item = replaced[index];
				long start = item[0];
				long end = item[1];
				// Byte-by-byte copy up to the object's start; this needs start positions in
				// increasing order, which the sort gives.
				while (this.Document.InputStream.Position != start)
				{
					this.Output.WriteByte((byte)this.Document.InputStream.ReadByte());
				}
				// Skips the whole old object, 'endobj' included.
				this.Document.InputStream.Seek(end, System.IO.SeekOrigin.Begin);
				// The recorded number leads back to the source object so its encoding can be
				// rebuilt.
				StreamObject source = byNumber[item[2]];
				// Rebuilt with the same settings as in the measuring pass.
				StreamObject encoded = new PdfImageEncoder(image, PdfImageEncoder.ImageFilter.FLATE)
				{
					Scaled = false,
					BackgroundColor = System.Drawing.Color.White,
					PreserveAspect = false
				}.BuildFromRawPixels(source, this.Document, 5, 5);
				// header.Length is used as the byte count, which holds as long as ToAsciiBytes
				// gives one byte per character.
				string header = source.Generation.ToString() + " 0 obj\n" + encoded.Dictionary.ToString() + "\nstream\n";
				this.Output.Write(PdfUtil.ToAsciiBytes(header), 0, header.Length);
				this.Output.Write(encoded.Data, 0, encoded.Data.Length);
				this.Output.Write(PdfUtil.ToAsciiBytes(footer), 0, footer.Length);
				index++;
			}
			// Copies whatever follows the last replaced object, through to end of file.
			while (this.Document.InputStream.Position != this.Document.InputStream.Length)
			{
				this.Output.WriteByte((byte)this.Document.InputStream.ReadByte());
			}
			return;
		}
		// Xref sections are kept in ascending Size order. Size is compared with stream positions
		// below, so it serves as the section's byte offset. Each new section goes before the first
		// existing one whose Size is equal or greater.
		System.Collections.Generic.List<XrefStreamWriter> sections = new System.Collections.Generic.List<XrefStreamWriter>();
		using (System.Collections.Generic.List<XrefStreamWriter>.Enumerator enumerator = this.Document.XrefSections.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				XrefStreamWriter current = enumerator.Current;
				int insertAt = 0;
				for (int j = 0; j < sections.Count; j++)
				{
					if (current.Size <= sections[j].Size)
					{
						break;
					}
					insertAt = j + 1;
				}
				sections.Insert(insertAt, current);
				// A hybrid trailer also points to an xref stream through /XRefStm; that stream is
				// loaded and added as its own section so its offsets get shifted too.
				if (current.Trailer["/XRefStm"] != null)
				{
					// The /XRefStm value is the xref stream's byte offset in the source.
					int streamOffset = PdfUtil.ParseInt(current.Trailer["/XRefStm"]);
					XrefStreamWriter xrefStream = new XrefStreamWriter(streamOffset);
					xrefStream.EntryType = XrefStreamWriter.EntryType2.Stream;
					// ReadObject parses the object's header and dictionary; the stream is then
					// read again from the object's start using the length just found.
					this.Document.InputStream.Seek(streamOffset, System.IO.SeekOrigin.Begin);
					int streamGeneration;
					PdfDictionary dictionary;
					this.Document.ReadObject(out streamGeneration, out dictionary);
					int streamLength = this.Document.GetStreamLength(dictionary);
					this.Document.InputStream.Seek(streamOffset, System.IO.SeekOrigin.Begin);
					byte[] data = this.Document.ReadStreamOfLength(streamLength);
					// ParseXrefStream decodes the stream into entries and replaces the placeholder
					// made above; the raw dictionary is kept as Trailer for the /W, /Length and
					// /Prev edits later.
					xrefStream = PdfFilterDecoder.ParseXrefStream(new StreamObject(streamOffset, streamGeneration, dictionary, data), this.Document);
					xrefStream.Trailer = dictionary;
					insertAt = 0;
					for (int k = 0; k < sections.Count; k++)
					{
						if (xrefStream.Size <= sections[k].Size)
						{
							break;
						}
						insertAt = k + 1;
					}
					sections.Insert(insertAt, xrefStream);
				}
			}
		}
		// Computes the shift and filler list for this set of sections and replaced objects;
		// sections is passed by ref, so the helper can change the list the loop below walks.
		this.shifts = XrefStreamWriter2.BuildXrefEntries(ref sections, replaced, this);
		this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
		// Bulk copies go through an 8 KB buffer.
		int bufferSize = 8192;
		int chunk = 0;
		byte[] buffer = new byte[bufferSize];
		int objectIndex = 0;
		int sectionIndex = 0;
		// replaced has at least one record past the check above; sections[0] throws
		// ArgumentOutOfRangeException if the document has no xref section.
		XrefStreamWriter section = sections[sectionIndex];
		long[] entry = replaced[objectIndex];
		// Merges two sorted sequences, replaced objects and xref sections, emitting whichever
		// comes first in the source. When one list runs out, its last element stays in section or
		// entry, and the position checks keep it from being emitted again.
		while (sectionIndex < sections.Count || objectIndex < replaced.Count)
		{
			// Tests objectIndex rather than a loop counter, so the callback can fire on several
			// passes while objectIndex stays on a multiple of ten.
			if (objectIndex % 10 == 0 && this.Progress != null)
			{
				this.Progress();
			}
			if (sectionIndex < sections.Count)
			{
				// Refreshed on each pass; once the list is used up, the last section stays.
				section = sections[sectionIndex];
			}
			if (objectIndex < replaced.Count)
			{
				entry = replaced[objectIndex];
			}
			long start = entry[0];
			long end = entry[1];
			// The object lies before the current section and has not been passed yet, so it is
			// spliced in now.
			if (start < section.Size && this.Document.InputStream.Position <= start)
			{
				while (this.Document.InputStream.Position != start)
				{
					// Chunk is the remaining gap, capped at the buffer size.
					chunk = (int)(start - this.Document.InputStream.Position);
					if (chunk > bufferSize)
					{
						chunk = bufferSize;
					}
					this.Document.InputStream.Read(buffer, 0, chunk);
					this.Output.Write(buffer, 0, chunk);
				}
				// Setting Position skips the old object bytes without reading them.
				this.Document.InputStream.Position = end;
				StreamObject source = byNumber[entry[2]];
				StreamObject encoded = new PdfImageEncoder(image, PdfImageEncoder.ImageFilter.FLATE)
				{
					Scaled = false,
					BackgroundColor = System.Drawing.Color.White,
					PreserveAspect = false
				}.BuildFromRawPixels(source, this.Document, 5, 5);
				string header = source.Generation.ToString() + " 0 obj\n" + encoded.Dictionary.ToString() + "\nstream\n";
				this.Output.Write(PdfUtil.ToAsciiBytes(header), 0, header.Length);
				this.Output.Write(encoded.Data, 0, encoded.Data.Length);
				this.Output.Write(PdfUtil.ToAsciiBytes(footer), 0, footer.Length);
				objectIndex++;
			}
			else if (this.Document.InputStream.Position <= section.Size)
			{
				// Copies source bytes up to the section's start; the section itself is rebuilt
				// rather than copied.
				while (this.Document.InputStream.Position != section.Size)
				{
					// Both values are cast to int before subtracting.
					chunk = (int)section.Size - (int)this.Document.InputStream.Position;
					if (chunk > bufferSize)
					{
						chunk = bufferSize;
					}
					this.Document.InputStream.Read(buffer, 0, chunk);
					this.Output.Write(buffer, 0, chunk);
				}
				// Xref stream: re-encode the entries with shifted offsets, rewrite /Prev, /W,
				// /Columns and /Length in its dictionary text, then add filler so the sizes in the
				// shift list still hold.
				if (section.EntryType == XrefStreamWriter.EntryType2.Stream)
				{
					System.IO.MemoryStream sectionData = new System.IO.MemoryStream();
					// Captures the whole original object through 'endobj'; the dictionary edits
					// are made on this copy.
					while (!PdfUtil.StreamEndsWith(ref sectionData, "endobj"))
					{
						sectionData.WriteByte(this.ReadSourceByte());
					}
					string widthsText = section.Trailer["/W"];
					// Drops the brackets and collapses repeated spaces so the split gives the
					// three widths. Example: '[1  2 1]' becomes '1 2 1'.
					widthsText = widthsText.Substring(1, widthsText.Length - 2).Trim();
					while (widthsText.IndexOf("  ") > -1)
					{
						widthsText = widthsText.Replace("  ", " ");
					}
					// Exactly three widths are read; any further element is ignored.
					uint[] widths = new uint[3];
					widths[0] = (uint)PdfUtil.ParseInt(widthsText.Split(new char[]
					{
						' '
					})[0]);
					widths[1] = (uint)PdfUtil.ParseInt(widthsText.Split(new char[]
					{
						' '
					})[1]);
					widths[2] = (uint)PdfUtil.ParseInt(widthsText.Split(new char[]
					{
						' '
					})[2]);
					// Row width after the offset field is widened to at least four bytes; /W [1 2
					// 1] gives 1 + 4 + 1 = 6, the column count the predictor uses.
					uint rowSize = widths[0] + ((widths[1] < 4u) ? 4u : widths[1]) + widths[2];
					System.IO.MemoryStream entriesData = new System.IO.MemoryStream();
					using (System.Collections.Generic.List<XRefEntry>.Enumerator enumerator2 = section.Entries.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							XRefEntry xrefEntry = enumerator2.Current;
							byte[] typeBytes = new byte[(int)widths[0]];
							// Offset field of at least 4 bytes, so shifted offsets up to 2^32 - 1
							// fit; the /W text is changed to match further down.
							byte[] offsetBytes = new byte[(int)((widths[1] < 4u) ? 4u : widths[1])];
							byte[] generationBytes = new byte[(int)widths[2]];
							// The type byte goes into index 0, and the reverse moves it to the
							// last byte, making a big-endian field.
							typeBytes[0] = xrefEntry.TypeCode;
							System.Array.Reverse(typeBytes);
							// Only widths[2] low-order bytes of the generation are stored; higher
							// bytes are dropped.
							uint value = (uint)xrefEntry.Generation;
							// Fills the low byte first, then reverses into big-endian; generation
							// 258 in two bytes becomes 01 02.
							for (int g = 0; g < generationBytes.Length; g++)
							{
								generationBytes[g] = (byte)(value & 255u);
								value >>= 8;
							}
							System.Array.Reverse(generationBytes);
							value = (uint)xrefEntry.Offset;
							// Entries marked 'c' are written as stored; every other kind has its
							// offset moved by the shifts.
							if (xrefEntry.EntryType != 'c')
							{
								// Sums the filler shifts whose position lies strictly before the
								// old offset.
								long tableShift = 0L;
								using (System.Collections.Generic.List<long[]>.Enumerator enumerator3 = this.shifts.GetEnumerator())
								{
									while (enumerator3.MoveNext())
									{
										long[] shift = enumerator3.Current;
										if (shift[0] < (long)(ulong)value)
										{
											tableShift += shift[1];
										}
									}
								}
								// Adds the size change of each replaced object that starts before
								// the old offset. Example: offset 5000, a filler of 40 at 3000 and
								// a replaced object at 1000 with delta -420 give 4620.
								long objectShift = 0L;
								using (System.Collections.Generic.List<long[]>.Enumerator enumerator4 = replaced.GetEnumerator())
								{
									while (enumerator4.MoveNext())
									{
										long[] item = enumerator4.Current;
										if (item[0] < (long)(ulong)value)
										{
											objectShift += item[3];
										}
									}
								}
								// The long sum is cast back to uint for encoding.
								value = (uint)((long)(ulong)value + tableShift + objectShift);
								if (value < 0u)
								{
									value = (uint)xrefEntry.Offset;
								}
							}
							// Big-endian encoding of the shifted offset into the widened field.
							for (int m = 0; m < offsetBytes.Length; m++)
							{
								offsetBytes[m] = (byte)(value & 255u);
								value >>= 8;
							}
							System.Array.Reverse(offsetBytes);
							entriesData.Write(typeBytes, 0, typeBytes.Length);
							entriesData.Write(offsetBytes, 0, offsetBytes.Length);
							entriesData.Write(generationBytes, 0, generationBytes.Length);
						}
					}
					// The new entries are encoded the same way as the original stream: Up
					// predictor when /Predictor is 10 or more, then Flate when the filter is
					// /FlateDecode. Any other filter leaves the bytes raw.
					string filter = this.Document.GetFilterName(section.Trailer);
					int predictor = -1;
					if (section.Trailer.DecodeParms != null)
					{
						// Only the first DecodeParms element is consulted.
						predictor = section.Trailer.DecodeParms[0].Predictor;
					}
					if (predictor >= 10)
					{
						entriesData = PdfRewriter.EncodeUpPredictor(entriesData.ToArray(), rowSize);
					}
					if (filter == "/FlateDecode")
					{
						System.IO.MemoryStream compressed = new System.IO.MemoryStream();
						// Compression level 5; Finish flushes the last block before the buffer is
						// used.
						ZlibCompressor compressor = new ZlibCompressor(compressed, 5);
						compressor.Write(entriesData.ToArray(), 0, (int)entriesData.Length);
						compressor.Finish();
						entriesData = compressed;
					}
					// padding gathers how many bytes the rewritten section differs from the
					// original: a positive total becomes extra filler spaces, a negative one trims
					// them.
					int padding = 0;
					// The old /Length text gives both its digit width and its value.
					string lengthText = section.Trailer["/Length"];
					// Old /Length text width minus new digit count, plus old data length minus new
					// data length. Example: '512' with 498 new bytes gives 0 + 14 = 14.
					padding += lengthText.Length - entriesData.Length.ToString().Length;
					padding += PdfUtil.ParseInt(lengthText) - (int)entriesData.Length;
					System.IO.MemoryStream tail;
					// /Prev moves by the same rules as entry offsets, and the new digits are
					// spliced into the dictionary text.
					if (section.Trailer["/Prev"] != null)
					{
						string prevText = section.Trailer["/Prev"];
						long prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
						long tableShift = 0L;
						using (System.Collections.Generic.List<long[]>.Enumerator enumerator5 = this.shifts.GetEnumerator())
						{
							while (enumerator5.MoveNext())
							{
								long[] shift = enumerator5.Current;
								if (shift[0] < prev)
								{
									tableShift += shift[1];
								}
							}
						}
						long objectShift = 0L;
						using (System.Collections.Generic.List<long[]>.Enumerator enumerator6 = replaced.GetEnumerator())
						{
							while (enumerator6.MoveNext())
							{
								long[] item = enumerator6.Current;
								if (item[0] < prev)
								{
									objectShift += item[3];
								}
							}
						}
						prev += tableShift + objectShift;
						// A shorter number leaves room for filler; a negative result is undone and
						// the original value kept.
						padding += prevText.Length - prev.ToString().Length;
						if (prev < 0L)
						{
							padding -= prevText.Length - prev.ToString().Length;
							prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
						}
						// Finds the digits after '/Prev' (+5 skips the key), splits the text there
						// and skips the old digits in the tail, so the new number goes between
						// head and tail.
						int prevPos = PdfUtil.IndexOf(ref sectionData, "/Prev") + 5;
						sectionData.Seek(prevPos, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar((byte)sectionData.ReadByte())) < 0)
						{
						}
						sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
						tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
						// CopyFrom keeps the bytes from the digits on as tail; CopyRange keeps
						// everything before them as the new head.
						sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
						tail.Seek(0L, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
						{
						}
						tail.Seek(-1L, System.IO.SeekOrigin.Current);
						sectionData.Seek(0L, System.IO.SeekOrigin.End);
						// New digits are appended to the head, then the rest of the tail follows.
						string prevDigits = prev.ToString();
						for (int n = 0; n < prevDigits.Length; n++)
						{
							char digit = prevDigits[n];
							sectionData.WriteByte(System.Convert.ToByte(digit));
						}
						while (tail.Position < tail.Length)
						{
							sectionData.WriteByte((byte)tail.ReadByte());
						}
						tail.Close();
					}
					// When the original offset width was below 4, the dictionary's /W array must
					// say 4 to match the widened entries.
					string widthsEntry = section.Trailer["/W"];
					if (PdfUtil.ParseInt(widthsEntry.Substring(1, widthsEntry.Length - 2).Split(new char[]
					{
						' '
					})[1]) < 4)
					{
						// Accepts both the '/W [' and '/W[' spellings.
						int widthsPos = PdfUtil.IndexOf(ref sectionData, "/W ");
						if (widthsPos == -1)
						{
							widthsPos = PdfUtil.IndexOf(ref sectionData, "/W[");
						}
						sectionData.Seek(widthsPos, System.IO.SeekOrigin.Begin);
						while (System.Convert.ToChar((byte)sectionData.ReadByte()) != '[')
						{
						}
						System.IO.MemoryStream widthsTail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
						sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
						widthsTail.Seek(0L, System.IO.SeekOrigin.Begin);
						string widthsInner = "";
						char ch = System.Convert.ToChar((byte)widthsTail.ReadByte());
						while (ch != ']')
						{
							widthsInner += ch;
							ch = System.Convert.ToChar((byte)widthsTail.ReadByte());
						}
						// Steps back onto ']' so the tail copied below starts with it.
						widthsTail.Seek(-1L, System.IO.SeekOrigin.Current);
						// Copies text through the first number and the separator after it, then
						// writes '4' over the first character of the second number. Example: '1 2
						// 1' becomes '1 4 1'; a single-digit width keeps the text length
						// unchanged.
						string newWidths = "";
						string rest = widthsInner;
						while ("1234567890".IndexOf(rest[0]) < 0)
						{
							newWidths += rest[0];
							rest = rest.Substring(1);
						}
						while ("1234567890".IndexOf(rest[0]) > -1)
						{
							newWidths += rest[0];
							rest = rest.Substring(1);
						}
						while ("1234567890".IndexOf(rest[0]) < 0)
						{
							newWidths += rest[0];
							rest = rest.Substring(1);
						}
						newWidths = newWidths + "4" + rest.Substring(1);
						widthsInner = newWidths;
						sectionData.Seek(0L, System.IO.SeekOrigin.End);
						sectionData.Write(PdfUtil.ToAsciiBytes(widthsInner), 0, widthsInner.Length);
						while (widthsTail.Position < widthsTail.Length)
						{
							sectionData.WriteByte((byte)widthsTail.ReadByte());
						}
						widthsTail.Close();
						// With a predictor, /Columns must equal the new row width, so it is
						// recomputed as the sum of the rewritten widths.
						if (PdfUtil.IndexOf(ref sectionData, "/DecodeParms") != -1 && PdfUtil.IndexOf(ref sectionData, "/Predictor") != -1)
						{
							string[] widthParts = widthsInner.Split(new char[]
							{
								' '
							});
							// Empty parts from doubled spaces are skipped; '1 4 1' gives 6.
							int columns = 0;
							string[] parts = widthParts;
							for (int p = 0; p < parts.Length; p++)
							{
								string part = parts[p];
								if (part != null && !(part == ""))
								{
									columns += PdfUtil.ParseInt(part);
								}
							}
							// /Columns is looked up after /DecodeParms so a key of that name
							// elsewhere is not hit; +12 and +8 skip the key names.
							int columnsPos = PdfUtil.IndexOf(ref sectionData, "/DecodeParms") + 12;
							columnsPos = PdfUtil.IndexOf(ref sectionData, "/Columns", columnsPos) + 8;
							sectionData.Seek(columnsPos, System.IO.SeekOrigin.Begin);
							while ("1234567890".IndexOf(System.Convert.ToChar((byte)sectionData.ReadByte())) < 0)
							{
							}
							sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
							tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
							sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
							tail.Seek(0L, System.IO.SeekOrigin.Begin);
							// Each old /Columns digit lowers padding by one, and the new digit
							// count raises it again.
							while ("1234567890".IndexOf(System.Convert.ToChar(tail.ReadByte())) > -1)
							{
								padding--;
							}
							tail.Seek(-1L, System.IO.SeekOrigin.Current);
							padding += columns.ToString().Length;
							sectionData.Seek(0L, System.IO.SeekOrigin.End);
							sectionData.Write(PdfUtil.ToAsciiBytes(columns.ToString()), 0, columns.ToString().Length);
							while (tail.Position < tail.Length)
							{
								sectionData.WriteByte((byte)tail.ReadByte());
							}
							tail.Close();
						}
					}
					// Rewrites /Length with the new data size; +7 skips the '/Length' key.
					int lengthPos = PdfUtil.IndexOf(ref sectionData, "/Length") + 7;
					sectionData.Seek(lengthPos, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar(sectionData.ReadByte())) < 0)
					{
					}
					sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
					tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
					sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
					int lengthDigits = 0;
					tail.Seek(0L, System.IO.SeekOrigin.Begin);
					// A numeric /Length gives its digit count directly. When parsing throws, the
					// value is taken to be an indirect reference, and every character through 'R'
					// is counted and then replaced by the direct number.
					try
					{
						long lengthValue = PdfUtil.ParseInt(section.Trailer["/Length"]);
						lengthDigits = lengthValue.ToString().Length;
						while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
						{
						}
						tail.Seek(-1L, System.IO.SeekOrigin.Current);
					}
					catch
					{
						while (System.Convert.ToChar((byte)tail.ReadByte()) != 'R')
						{
							lengthDigits++;
						}
						lengthDigits++;
					}
					// Removes the old token's width and adds the new digit count.
					padding -= lengthDigits;
					padding += entriesData.Length.ToString().Length;
					sectionData.Seek(0L, System.IO.SeekOrigin.End);
					string lengthString = entriesData.Length.ToString();
					for (int n = 0; n < lengthString.Length; n++)
					{
						char digit = lengthString[n];
						sectionData.WriteByte(System.Convert.ToByte(digit));
					}
					while (tail.Position < tail.Length)
					{
						sectionData.WriteByte((byte)tail.ReadByte());
					}
					tail.Close();
					sectionData.Seek(0L, System.IO.SeekOrigin.Begin);
					// Emits the dictionary through the 'stream' keyword, then copies an optional
					// CR and an optional LF just as they appear in the source.
					while (!this.EndsWith(ref sectionData, "stream"))
					{
						this.Output.WriteByte((byte)sectionData.ReadByte());
					}
					if (sectionData.ReadByte() == 13)
					{
						this.Output.WriteByte(13);
					}
					else
					{
						sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
					}
					if (sectionData.ReadByte() == 10)
					{
						this.Output.WriteByte(10);
					}
					else
					{
						sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
					}
					// The new encoded entries take the old data's place.
					this.Output.Write(entriesData.ToArray(), 0, (int)entriesData.Length);
					entriesData.Close();
					// Skips the old data in the captured text by its original /Length, then emits
					// 'endstream', 'endobj' and anything after them.
					sectionData.Seek(PdfUtil.ParseInt(section.Trailer["/Length"]), System.IO.SeekOrigin.Current);
					while (sectionData.Position != sectionData.Length)
					{
						this.Output.WriteByte((byte)sectionData.ReadByte());
					}
					sectionData.Close();
					sectionData = new System.IO.MemoryStream();
					// Looks ahead in the source for 'xref' or 'obj' to learn whether startxref
					// follows, which marks this as the final section.
					while (!PdfUtil.StreamEndsWith(ref sectionData, "xref") && !PdfUtil.StreamEndsWith(ref sectionData, "obj") && this.Document.InputStream.Position != this.Document.InputStream.Length)
					{
						sectionData.WriteByte((byte)this.Document.InputStream.ReadByte());
					}
					// For the file's final startxref, capture through '%%EOF', shift the number
					// and emit it; otherwise rewind so the looked-ahead bytes are copied later as
					// ordinary content.
					if (PdfUtil.StreamEndsWith(ref sectionData, "startxref"))
					{
						while (!PdfUtil.StreamEndsWith(ref sectionData, "%%EOF"))
						{
							sectionData.WriteByte(this.ReadSourceByte());
						}
						sectionData.Seek(0L, System.IO.SeekOrigin.Begin);
						// +9 skips the 'startxref' keyword itself.
						int startxrefPos = PdfUtil.IndexOf(ref sectionData, "startxref") + 9;
						sectionData.Seek(startxrefPos, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar((byte)sectionData.ReadByte())) < 0)
						{
						}
						sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
						tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
						sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
						tail.Seek(0L, System.IO.SeekOrigin.Begin);
						string startxrefText = "";
						char ch;
						// Collects characters until the first non-digit, which is then cut from
						// the text and stepped back over in tail.
						while (true)
						{
							ch = System.Convert.ToChar((byte)tail.ReadByte());
							startxrefText += ch;
							if ("1234567890".IndexOf(ch) <= -1)
							{
								break;
							}
						}
						tail.Seek(-1L, System.IO.SeekOrigin.Current);
						startxrefText = startxrefText.Substring(0, startxrefText.Length - 1);
						long startxref = PdfUtil.ParseInt(startxrefText);
						long tableShift = 0L;
						using (System.Collections.Generic.List<long[]>.Enumerator enumerator7 = this.shifts.GetEnumerator())
						{
							while (enumerator7.MoveNext())
							{
								long[] shift = enumerator7.Current;
								if (shift[0] < startxref)
								{
									tableShift += shift[1];
								}
							}
						}
						long objectShift = 0L;
						using (System.Collections.Generic.List<long[]>.Enumerator enumerator8 = replaced.GetEnumerator())
						{
							while (enumerator8.MoveNext())
							{
								long[] item = enumerator8.Current;
								if (item[0] < startxref)
								{
									objectShift += item[3];
								}
							}
						}
						// Removes the old digit count and adds the new one after the shift.
						padding -= startxref.ToString().Length;
						// startxref moves by every filler shift and object delta that lies before
						// it.
						startxref += tableShift + objectShift;
						padding += startxref.ToString().Length;
						if (startxref < 0L)
						{
							padding -= startxref.ToString().Length;
							startxref = PdfUtil.ParseInt(startxrefText);
							padding += startxref.ToString().Length;
						}
						sectionData.Seek(0L, System.IO.SeekOrigin.End);
						string startxrefDigits = startxref.ToString();
						for (int n = 0; n < startxrefDigits.Length; n++)
						{
							char digit = startxrefDigits[n];
							sectionData.WriteByte(System.Convert.ToByte(digit));
						}
						while (tail.Position != tail.Length)
						{
							sectionData.WriteByte((byte)tail.ReadByte());
						}
						sectionData.Seek(0L, System.IO.SeekOrigin.Begin);
						while (sectionData.Position < sectionData.Length)
						{
							this.Output.WriteByte((byte)sectionData.ReadByte());
						}
						sectionData.Close();
					}
					else
					{
						// Rewinds by exactly the bytes the look-ahead consumed.
						this.Document.InputStream.Seek(-1L * sectionData.Length, System.IO.SeekOrigin.Current);
					}
					// Filler reserved for this section: CR LF plus shifts[sectionIndex][1] - 2
					// spaces, then changed by padding. Example: 40 reserved with padding -5 gives
					// CR LF and 33 spaces.
					long spaceCount = this.shifts[sectionIndex][1] - 2L;
					string paddingText = "\r\n";
					while (spaceCount > 0L)
					{
						paddingText += " ";
						spaceCount -= 1L;
					}
					// Negative padding trims the filler; positive padding appends spaces.
					if (padding < 0)
					{
						paddingText = paddingText.Substring(0, paddingText.Length + padding);
					}
					else
					{
						while (padding > 0)
						{
							paddingText += " ";
							padding--;
						}
					}
					// No filler is written when the section ended the file.
					if (this.Document.InputStream.Position != this.Document.InputStream.Length)
					{
						this.Output.Write(PdfUtil.ToAsciiBytes(paddingText), 0, paddingText.Length);
					}
				}
				else if (section.EntryType == XrefStreamWriter.EntryType2.Table)
				{
					// Plain xref table: each line up to 'trailer' is read and written back, with
					// entry offsets shifted in place.
					System.IO.MemoryStream line;
					for (line = this.ReadLine(); !PdfUtil.StreamContains(ref line, "trailer"); line = this.ReadLine())
					{
						string lineText = "";
						// Bytes map one to one onto chars, so the text writes back with the same
						// length.
						byte[] lineBytes = line.ToArray();
						for (int b = 0; b < lineBytes.Length; b++)
						{
							byte lineByte = lineBytes[b];
							lineText += System.Convert.ToChar(lineByte);
						}
						string[] parts = lineText.Split(new char[]
						{
							' '
						});
						// Entry lines split into offset, generation and a type starting with 'n'
						// or 'f'; subsection headers have fewer parts and are written unchanged.
						if (parts.Length >= 3)
						{
							if (PdfUtil.StartsWithChar(parts[2], 'n') || PdfUtil.StartsWithChar(parts[2], 'f'))
							{
								// The original width is kept by zero-padding, so '0000001234'
								// moved by 100 becomes '0000001334', and the line length holds
								// unless the number outgrows it.
								int width = parts[0].Length;
								long entryOffset = PdfUtil.ParseInt(parts[0]);
								long tableShift = 0L;
								using (System.Collections.Generic.List<long[]>.Enumerator enumerator9 = this.shifts.GetEnumerator())
								{
									while (enumerator9.MoveNext())
									{
										long[] shift = enumerator9.Current;
										if (shift[0] < entryOffset)
										{
											tableShift += shift[1];
										}
									}
								}
								long objectShift = 0L;
								using (System.Collections.Generic.List<long[]>.Enumerator enumerator10 = replaced.GetEnumerator())
								{
									while (enumerator10.MoveNext())
									{
										long[] item = enumerator10.Current;
										if (item[0] < entryOffset)
										{
											objectShift += item[3];
										}
									}
								}
								entryOffset += tableShift + objectShift;
								// A shift that would make the offset negative is dropped and the
								// original kept.
								if (entryOffset < 0L)
								{
									entryOffset = PdfUtil.ParseInt(parts[0]);
								}
								parts[0] = entryOffset.ToString();
								while (parts[0].Length < width)
								{
									parts[0] = "0" + parts[0];
								}
								lineText = parts[0] + " " + parts[1] + " " + parts[2];
							}
						}
						// Parts after the third, such as a line ending split off by a space, are
						// appended back.
						for (int p = 3; p < parts.Length; p++)
						{
							lineText = lineText + " " + parts[p];
						}
						this.Output.Write(PdfUtil.ToAsciiBytes(lineText), 0, lineText.Length);
					}
					// Pulls bytes after the trailer line until 'xref' appears, either as part of
					// 'startxref' or as the next section's keyword.
					while (!PdfUtil.StreamEndsWith(ref line, "xref"))
					{
						line.WriteByte(this.ReadSourceByte());
					}
					// When the next section's 'xref' was reached, those four bytes go back to the
					// source and are cut from line.
					if (!PdfUtil.StreamEndsWith(ref line, "startxref"))
					{
						this.Document.InputStream.Seek(-4L, System.IO.SeekOrigin.Current);
						line = PdfUtil.CopyRange(line, 0, (int)line.Length - 4);
					}
					// trailerPadding gathers digits lost when trailer numbers are rewritten;
					// those, plus 10, are put back as spaces before the final '>>'.
					int trailerPadding = 0;
					if (section.Trailer["/Prev"] != null)
					{
						long prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
						long tableShift = 0L;
						using (System.Collections.Generic.List<long[]>.Enumerator enumerator11 = this.shifts.GetEnumerator())
						{
							while (enumerator11.MoveNext())
							{
								long[] shift = enumerator11.Current;
								if (shift[0] < prev)
								{
									tableShift += shift[1];
								}
							}
						}
						long objectShift = 0L;
						using (System.Collections.Generic.List<long[]>.Enumerator enumerator12 = replaced.GetEnumerator())
						{
							while (enumerator12.MoveNext())
							{
								long[] item = enumerator12.Current;
								if (item[0] < prev)
								{
									objectShift += item[3];
								}
							}
						}
						// Adds the old digit count, then takes away the new one; /Prev 9990 moved
						// by 40 to 10030 gives -1.
						trailerPadding += prev.ToString().Length;
						prev += tableShift + objectShift;
						trailerPadding -= prev.ToString().Length;
						if (prev < 0L)
						{
							trailerPadding += prev.ToString().Length;
							prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
							trailerPadding -= prev.ToString().Length;
						}
						// +5 skips '/Prev'; the digits then get the same head, new number, tail
						// splice used for the xref stream dictionary.
						int prevPos = PdfUtil.IndexOf(ref line, "/Prev") + 5;
						line.Seek(prevPos, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
						{
						}
						line.Seek(-1L, System.IO.SeekOrigin.Current);
						System.IO.MemoryStream trailerTail = PdfUtil.CopyFrom(line, (int)line.Position);
						line = PdfUtil.CopyRange(line, 0, (int)line.Position);
						trailerTail.Seek(0L, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar((byte)trailerTail.ReadByte())) > -1)
						{
						}
						trailerTail.Seek(-1L, System.IO.SeekOrigin.Current);
						line.Seek(0L, System.IO.SeekOrigin.End);
						string prevDigits = prev.ToString();
						for (int n = 0; n < prevDigits.Length; n++)
						{
							char digit = prevDigits[n];
							line.WriteByte(System.Convert.ToByte(digit));
						}
						while (trailerTail.Position != trailerTail.Length)
						{
							line.WriteByte((byte)trailerTail.ReadByte());
						}
						trailerTail.Close();
					}
					// /XRefStm is shifted too, so the hybrid xref stream loaded earlier can still
					// be found.
					if (section.Trailer["/XRefStm"] != null)
					{
						long xrefStmOffset = PdfUtil.ParseInt(section.Trailer["/XRefStm"]);
						long tableShift = 0L;
						using (System.Collections.Generic.List<long[]>.Enumerator enumerator13 = this.shifts.GetEnumerator())
						{
							while (enumerator13.MoveNext())
							{
								long[] shift = enumerator13.Current;
								if (shift[0] < xrefStmOffset)
								{
									tableShift += shift[1];
								}
							}
						}
						// The digit count is taken before the shift, and the check for a negative
						// value also runs before shifting.
						trailerPadding += xrefStmOffset.ToString().Length;
						if (xrefStmOffset < 0L)
						{
							trailerPadding += xrefStmOffset.ToString().Length;
							xrefStmOffset = PdfUtil.ParseInt(section.Trailer["/XRefStm"]);
							trailerPadding -= xrefStmOffset.ToString().Length;
						}
						long objectShift = 0L;
						using (System.Collections.Generic.List<long[]>.Enumerator enumerator14 = replaced.GetEnumerator())
						{
							while (enumerator14.MoveNext())
							{
								long[] item = enumerator14.Current;
								if (item[0] < xrefStmOffset)
								{
									objectShift += item[3];
								}
							}
						}
						xrefStmOffset += tableShift + objectShift;
						trailerPadding -= xrefStmOffset.ToString().Length;
						int xrefStmPos = PdfUtil.IndexOf(ref line, "/XRefStm") + 8;
						line.Seek(xrefStmPos, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
						{
						}
						line.Seek(-1L, System.IO.SeekOrigin.Current);
						System.IO.MemoryStream trailerTail = PdfUtil.CopyFrom(line, (int)line.Position);
						line = PdfUtil.CopyRange(line, 0, (int)line.Position);
						trailerTail.Seek(0L, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar((byte)trailerTail.ReadByte())) > -1)
						{
						}
						trailerTail.Seek(-1L, System.IO.SeekOrigin.Current);
						line.Seek(0L, System.IO.SeekOrigin.End);
						string xrefStmDigits = xrefStmOffset.ToString();
						for (int n = 0; n < xrefStmDigits.Length; n++)
						{
							char digit = xrefStmDigits[n];
							line.WriteByte(System.Convert.ToByte(digit));
						}
						while (trailerTail.Position != trailerTail.Length)
						{
							line.WriteByte((byte)trailerTail.ReadByte());
						}
						trailerTail.Close();
					}
					// Splits just before the last '>>' so the spaces land inside the trailer
					// dictionary.
					int closePos = PdfUtil.LastIndexOf(ref line, ">>");
					System.IO.MemoryStream head = PdfUtil.CopyRange(line, 0, closePos);
					line = PdfUtil.CopyFrom(line, closePos);
					// For the final trailer, the startxref value is section.Label shifted; the
					// number in the source is skipped, not read, while the whitespace before it is
					// kept.
					if (PdfUtil.StreamEndsWith(ref line, "startxref"))
					{
						long labelOffset = PdfUtil.ParseInt(section.Label);
						long tableShift = 0L;
						using (System.Collections.Generic.List<long[]>.Enumerator enumerator15 = this.shifts.GetEnumerator())
						{
							while (enumerator15.MoveNext())
							{
								long[] shift = enumerator15.Current;
								if (shift[0] < labelOffset)
								{
									tableShift += shift[1];
								}
							}
						}
						trailerPadding += labelOffset.ToString().Length;
						long objectShift = 0L;
						using (System.Collections.Generic.List<long[]>.Enumerator enumerator16 = replaced.GetEnumerator())
						{
							while (enumerator16.MoveNext())
							{
								long[] item = enumerator16.Current;
								if (item[0] < labelOffset)
								{
									objectShift += item[3];
								}
							}
						}
						labelOffset += tableShift + objectShift;
						trailerPadding -= labelOffset.ToString().Length;
						if (labelOffset < 0L)
						{
							trailerPadding += labelOffset.ToString().Length;
							labelOffset = PdfUtil.ParseInt(section.Label);
							trailerPadding -= labelOffset.ToString().Length;
						}
						// Copies the whitespace after 'startxref' into line and stops on the first
						// digit, which is not copied.
						char ch = ' ';
						while ("1234567890".IndexOf(ch) < 0)
						{
							ch = System.Convert.ToChar(this.Document.InputStream.ReadByte());
							if ("1234567890".IndexOf(ch) < 0)
							{
								line.WriteByte(System.Convert.ToByte(ch));
							}
						}
						// Skips the rest of the old digits; the non-digit after them is pushed
						// back so '%%EOF' is copied by the final pass.
						while ("1234567890".IndexOf(ch) > -1)
						{
							ch = System.Convert.ToChar(this.Document.InputStream.ReadByte());
						}
						this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
						line.Write(PdfUtil.ToAsciiBytes(labelOffset.ToString()), 0, labelOffset.ToString().Length);
					}
					// Ten spaces plus any digits lost; a total of zero or less adds none.
					trailerPadding += 10;
					while (trailerPadding > 0)
					{
						head.WriteByte(System.Convert.ToByte(' '));
						trailerPadding--;
					}
					head.Seek(0L, System.IO.SeekOrigin.Begin);
					while (head.Position < head.Length)
					{
						// Head plus spaces goes out first, then the '>>' part and the rewritten
						// startxref.
						this.Output.WriteByte((byte)head.ReadByte());
					}
					line.Seek(0L, System.IO.SeekOrigin.Begin);
					while (line.Position < line.Length)
					{
						this.Output.WriteByte((byte)line.ReadByte());
					}
					head.Close();
					line.Close();
				}
				// Section done; the next pass compares the next section with the pending object.
				sectionIndex++;
			}
			else if (this.Document.InputStream.Position <= start)
			{
				// Reached when the pending object lies beyond the current section, including every
				// object after the last section; the splice matches the one above.
				while (this.Document.InputStream.Position != start)
				{
					chunk = (int)(start - this.Document.InputStream.Position);
					if (chunk > bufferSize)
					{
						chunk = bufferSize;
					}
					this.Document.InputStream.Read(buffer, 0, chunk);
					this.Output.Write(buffer, 0, chunk);
				}
				this.Document.InputStream.Position = end;
				StreamObject source = byNumber[entry[2]];
				StreamObject encoded = new PdfImageEncoder(image, PdfImageEncoder.ImageFilter.FLATE)
				{
					Scaled = false,
					BackgroundColor = System.Drawing.Color.White,
					PreserveAspect = false
				}.BuildFromRawPixels(source, this.Document, 5, 5);
				string header = source.Generation.ToString() + " 0 obj\n" + encoded.Dictionary.ToString() + "\nstream\n";
				this.Output.Write(PdfUtil.ToAsciiBytes(header), 0, header.Length);
				this.Output.Write(encoded.Data, 0, encoded.Data.Length);
				this.Output.Write(PdfUtil.ToAsciiBytes(footer), 0, footer.Length);
				objectIndex++;
			}
		}
		// Copies everything after the last section or object through to the end of the source.
		while (this.Document.InputStream.Position < this.Document.InputStream.Length)
		{
			chunk = (int)(this.Document.InputStream.Length - this.Document.InputStream.Position);
			if (chunk > bufferSize)
			{
				chunk = bufferSize;
			}
			this.Document.InputStream.Read(buffer, 0, chunk);
			this.Output.Write(buffer, 0, chunk);
		}
	}

	/// <summary>
	/// Replaces the single object at target's offset with replacement's dictionary and data, then
	/// patches the xref sections. Unlike WriteDocument, the size change is added to each offset
	/// found past this one object's position.
	/// </summary>
	public void RewriteObject(StreamObject target, StreamObject replacement)
	{
		int generation = target.Generation;
		long offset = target.ObjectNumber;
		// The header number is target.Generation; the generation written is always 0.
		string header = generation.ToString() + " 0 obj\n" + replacement.Dictionary.ToString() + "\nstream\n";
		string footer = "\nendstream\nendobj";
		int length = (header.Length + replacement.Data.Length + footer.Length);
		// Old data length, used to jump over the old stream bytes.
		int dataLength = this.Document.GetStreamLength(target.Dictionary);
		this.Document.InputStream.Seek(offset, System.IO.SeekOrigin.Begin);
		while (System.Convert.ToChar(this.Document.InputStream.ReadByte()) != '<')
		{
		}
		this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
		this.Document.ReadDictionary();
		System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
		while (!PdfUtil.StreamEndsWith(ref memoryStream, "stream"))
		{
			memoryStream.WriteByte(this.ReadSourceByte());
		}
		// This scan also accepts a lone CR: after CR it reads one more byte, keeps an LF, or steps
		// back over any other byte so the data starts right after the CR.
		while (!PdfUtil.StreamEndsWith(ref memoryStream, "\n"))
		{
			if (PdfUtil.StreamEndsWith(ref memoryStream, "\r"))
			{
				memoryStream.WriteByte(this.ReadSourceByte());
				if (PdfUtil.StreamEndsWith(ref memoryStream, "\n"))
				{
					break;
				}
				this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
				break;
			}
			else
			{
				memoryStream.WriteByte(this.ReadSourceByte());
			}
		}
		// Jumps over the old data, then scans to 'endobj' to find objectEnd.
		this.Document.InputStream.Seek(dataLength, System.IO.SeekOrigin.Current);
		memoryStream = new System.IO.MemoryStream();
		while (!PdfUtil.StreamEndsWith(ref memoryStream, "endobj"))
		{
			memoryStream.WriteByte(this.ReadSourceByte());
		}
		int objectEnd = (int)this.Document.InputStream.Position;
		// Size change of the replacement against the old object; a 900-byte object replaced by 600
		// bytes gives -300.
		int delta = length - (int)(objectEnd - offset);
		memoryStream.Close();
		// Repaired documents get a plain splice with no xref changes.
		if (this.Document.Repaired)
		{
			this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
			while (this.Document.InputStream.Position != offset)
			{
				this.Output.WriteByte((byte)this.Document.InputStream.ReadByte());
			}
			// Resumes after the old object so the rest of the file follows the new bytes.
			this.Document.InputStream.Seek(objectEnd, System.IO.SeekOrigin.Begin);
			this.Output.Write(PdfUtil.ToAsciiBytes(header), 0, header.Length);
			this.Output.Write(replacement.Data, 0, replacement.Data.Length);
			this.Output.Write(PdfUtil.ToAsciiBytes(footer), 0, footer.Length);
			while (this.Document.InputStream.Position != this.Document.InputStream.Length)
			{
				this.Output.WriteByte((byte)this.Document.InputStream.ReadByte());
			}
			return;
		}
		// Section ordering and /XRefStm loading work as in WriteDocument.
		System.Collections.Generic.List<XrefStreamWriter> sections = new System.Collections.Generic.List<XrefStreamWriter>();
		using (System.Collections.Generic.List<XrefStreamWriter>.Enumerator enumerator = this.Document.XrefSections.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				XrefStreamWriter current = enumerator.Current;
				int insertAt = 0;
				for (int i = 0; i < sections.Count; i++)
				{
					if (current.Size <= sections[i].Size)
					{
						break;
					}
					insertAt = i + 1;
				}
				sections.Insert(insertAt, current);
				if (current.Trailer["/XRefStm"] != null)
				{
					int streamOffset = PdfUtil.ParseInt(current.Trailer["/XRefStm"]);
					XrefStreamWriter xrefStream = new XrefStreamWriter(streamOffset);
					xrefStream.EntryType = XrefStreamWriter.EntryType2.Stream;
					this.Document.InputStream.Seek(streamOffset, System.IO.SeekOrigin.Begin);
					int streamGeneration;
					PdfDictionary dictionary;
					this.Document.ReadObject(out streamGeneration, out dictionary);
					int streamLength = this.Document.GetStreamLength(dictionary);
					this.Document.InputStream.Seek(streamOffset, System.IO.SeekOrigin.Begin);
					byte[] data = this.Document.ReadStreamOfLength(streamLength);
					xrefStream = PdfFilterDecoder.ParseXrefStream(new StreamObject(streamOffset, streamGeneration, dictionary, data), this.Document);
					xrefStream.Trailer = dictionary;
					insertAt = 0;
					for (int j = 0; j < sections.Count; j++)
					{
						if (xrefStream.Size <= sections[j].Size)
						{
							break;
						}
						insertAt = j + 1;
					}
					sections.Insert(insertAt, xrefStream);
				}
			}
		}
		// This variant takes the object offset and delta; the returned list is read the same way,
		// and delta is still added here to offsets past the object.
		this.shifts = XrefStreamWriter2.BuildXrefEntriesWithShift(ref sections, offset, this, delta);
		this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
		int bufferSize = 8192;
		int chunk = 0;
		byte[] buffer = new byte[bufferSize];
		// One pass per section in offset order; the object is spliced in before the first section
		// at or after it.
		for (int k = 0; k < sections.Count; k++)
		{
			XrefStreamWriter section = sections[k];
			// offset <= section.Size picks that first later section, and the position check keeps
			// the object from being written twice.
			if (offset <= section.Size && this.Document.InputStream.Position <= offset)
			{
				while (this.Document.InputStream.Position != offset)
				{
					chunk = (int)(offset - this.Document.InputStream.Position);
					if (chunk > bufferSize)
					{
						chunk = bufferSize;
					}
					this.Document.InputStream.Read(buffer, 0, chunk);
					this.Output.Write(buffer, 0, chunk);
				}
				this.Document.InputStream.Position = objectEnd;
				this.Output.Write(PdfUtil.ToAsciiBytes(header), 0, header.Length);
				this.Output.Write(replacement.Data, 0, replacement.Data.Length);
				this.Output.Write(PdfUtil.ToAsciiBytes(footer), 0, footer.Length);
			}
			// Copies up to the start of the section, which is then rebuilt.
			while (this.Document.InputStream.Position != section.Size)
			{
				chunk = (int)(section.Size - this.Document.InputStream.Position);
				if (chunk > bufferSize)
				{
					chunk = bufferSize;
				}
				this.Document.InputStream.Read(buffer, 0, chunk);
				this.Output.Write(buffer, 0, chunk);
			}
			// Xref stream rebuild, as in WriteDocument except for how offsets move.
			if (section.EntryType == XrefStreamWriter.EntryType2.Stream)
			{
				System.IO.MemoryStream sectionData = new System.IO.MemoryStream();
				while (!PdfUtil.StreamEndsWith(ref sectionData, "endobj"))
				{
					sectionData.WriteByte(this.ReadSourceByte());
				}
				string widthsText = section.Trailer["/W"];
				widthsText = widthsText.Substring(1, widthsText.Length - 2).Trim();
				while (widthsText.IndexOf("  ") > -1)
				{
					widthsText = widthsText.Replace("  ", " ");
				}
				uint[] widths = new uint[3];
				widths[0] = (uint)PdfUtil.ParseInt(widthsText.Split(new char[]
				{
					' '
				})[0]);
				widths[1] = (uint)PdfUtil.ParseInt(widthsText.Split(new char[]
				{
					' '
				})[1]);
				// Widened once here, so the row size and offsetBytes below use it directly.
				widths[1] = ((widths[1] < 4u) ? 4u : widths[1]);
				widths[2] = (uint)PdfUtil.ParseInt(widthsText.Split(new char[]
				{
					' '
				})[2]);
				uint rowSize = widths[0] + ((widths[1] < 4u) ? 4u : widths[1]) + widths[2];
				System.IO.MemoryStream entriesData = new System.IO.MemoryStream();
				using (System.Collections.Generic.List<XRefEntry>.Enumerator enumerator2 = section.Entries.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						XRefEntry xrefEntry = enumerator2.Current;
						byte[] typeBytes = new byte[(int)widths[0]];
						byte[] offsetBytes = new byte[(int)widths[1]];
						byte[] generationBytes = new byte[(int)widths[2]];
						typeBytes[0] = xrefEntry.TypeCode;
						System.Array.Reverse(typeBytes);
						uint value = (uint)xrefEntry.Generation;
						for (int l = 0; l < generationBytes.Length; l++)
						{
							generationBytes[l] = (byte)(value & 255u);
							value >>= 8;
						}
						System.Array.Reverse(generationBytes);
						value = (uint)xrefEntry.Offset;
						// Entries marked 'c' keep their stored value.
						if (xrefEntry.EntryType != 'c')
						{
							long tableShift = 0L;
							using (System.Collections.Generic.List<long[]>.Enumerator enumerator3 = this.shifts.GetEnumerator())
							{
								while (enumerator3.MoveNext())
								{
									long[] shift = enumerator3.Current;
									if (shift[0] < (long)(ulong)value)
									{
										tableShift += shift[1];
									}
								}
							}
							// Adds the filler shifts, then the object's delta when the old offset
							// lies past the object. Example: old 5000, filler 40, object at 1000
							// with delta -300 give 4740. The uint result wraps modulo 2^32.
							value = (uint)(value + (ulong)tableShift);
							// Taking tableShift away again recovers the old offset for this
							// comparison.
							if ((long)(ulong)value - tableShift > offset)
							{
								value += (uint)delta;
							}
							if (value < 0u)
							{
								value = (uint)xrefEntry.Offset;
							}
						}
						for (int m = 0; m < offsetBytes.Length; m++)
						{
							offsetBytes[m] = (byte)(value & 255u);
							value >>= 8;
						}
						System.Array.Reverse(offsetBytes);
						entriesData.Write(typeBytes, 0, typeBytes.Length);
						entriesData.Write(offsetBytes, 0, offsetBytes.Length);
						entriesData.Write(generationBytes, 0, generationBytes.Length);
					}
				}
				// Re-applies the predictor and filter of the original stream.
				string filter = this.Document.GetFilterName(section.Trailer);
				int predictor = -1;
				if (section.Trailer.DecodeParms != null)
				{
					predictor = section.Trailer.DecodeParms[0].Predictor;
				}
				if (predictor >= 10)
				{
					entriesData = PdfRewriter.EncodeUpPredictor(entriesData.ToArray(), rowSize);
				}
				if (filter == "/FlateDecode")
				{
					System.IO.MemoryStream compressed = new System.IO.MemoryStream();
					ZlibCompressor compressor = new ZlibCompressor(compressed, 5);
					compressor.Write(entriesData.ToArray(), 0, (int)entriesData.Length);
					compressor.Finish();
					entriesData = compressed;
				}
				int padding = 0;
				string lengthText = section.Trailer["/Length"];
				padding += lengthText.Length - entriesData.Length.ToString().Length;
				// Same data-length accounting as in WriteDocument.
				padding += PdfUtil.ParseInt(lengthText) - (int)entriesData.Length;
				System.IO.MemoryStream tail;
				if (section.Trailer["/Prev"] != null)
				{
					string prevText = section.Trailer["/Prev"];
					long prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
					long tableShift = 0L;
					using (System.Collections.Generic.List<long[]>.Enumerator enumerator4 = this.shifts.GetEnumerator())
					{
						while (enumerator4.MoveNext())
						{
							long[] shift = enumerator4.Current;
							if (shift[0] < prev)
							{
								tableShift += shift[1];
							}
						}
					}
					// /Prev moves by the filler shift, plus delta when it pointed past the object.
					prev += tableShift;
					if (prev - tableShift > offset)
					{
						prev += delta;
					}
					padding += prevText.Length - prev.ToString().Length;
					if (prev < 0L)
					{
						padding -= prevText.Length - prev.ToString().Length;
						prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
					}
					// Splices the new /Prev digits between head and tail.
					int prevPos = PdfUtil.IndexOf(ref sectionData, "/Prev") + 5;
					sectionData.Seek(prevPos, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)sectionData.ReadByte())) < 0)
					{
					}
					sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
					tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
					sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
					tail.Seek(0L, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
					{
					}
					tail.Seek(-1L, System.IO.SeekOrigin.Current);
					sectionData.Seek(0L, System.IO.SeekOrigin.End);
					string prevDigits = prev.ToString();
					for (int n = 0; n < prevDigits.Length; n++)
					{
						char digit = prevDigits[n];
						sectionData.WriteByte(System.Convert.ToByte(digit));
					}
					while (tail.Position < tail.Length)
					{
						sectionData.WriteByte((byte)tail.ReadByte());
					}
					tail.Close();
				}
				// /W and /Columns are brought in line with the widened offset field.
				string widthsEntry = section.Trailer["/W"];
				if (PdfUtil.ParseInt(widthsEntry.Substring(1, widthsEntry.Length - 2).Split(new char[]
				{
					' '
				})[1]) < 4)
				{
					int widthsPos = PdfUtil.IndexOf(ref sectionData, "/W ");
					if (widthsPos == -1)
					{
						widthsPos = PdfUtil.IndexOf(ref sectionData, "/W[");
					}
					sectionData.Seek(widthsPos, System.IO.SeekOrigin.Begin);
					while (System.Convert.ToChar((byte)sectionData.ReadByte()) != '[')
					{
					}
					System.IO.MemoryStream widthsTail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
					sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
					widthsTail.Seek(0L, System.IO.SeekOrigin.Begin);
					string widthsInner = "";
					char ch = System.Convert.ToChar((byte)widthsTail.ReadByte());
					while (ch != ']')
					{
						widthsInner += ch;
						ch = System.Convert.ToChar((byte)widthsTail.ReadByte());
					}
					widthsTail.Seek(-1L, System.IO.SeekOrigin.Current);
					string newWidths = "";
					string rest = widthsInner;
					while ("1234567890".IndexOf(rest[0]) < 0)
					{
						newWidths += rest[0];
						rest = rest.Substring(1);
					}
					while ("1234567890".IndexOf(rest[0]) > -1)
					{
						newWidths += rest[0];
						rest = rest.Substring(1);
					}
					while ("1234567890".IndexOf(rest[0]) < 0)
					{
						newWidths += rest[0];
						rest = rest.Substring(1);
					}
					newWidths = newWidths + "4" + rest.Substring(1);
					widthsInner = newWidths;
					sectionData.Seek(0L, System.IO.SeekOrigin.End);
					sectionData.Write(PdfUtil.ToAsciiBytes(widthsInner), 0, widthsInner.Length);
					while (widthsTail.Position < widthsTail.Length)
					{
						sectionData.WriteByte((byte)widthsTail.ReadByte());
					}
					widthsTail.Close();
					// /Columns becomes the sum of the new widths when a predictor is present.
					if (PdfUtil.IndexOf(ref sectionData, "/DecodeParms") != -1 && PdfUtil.IndexOf(ref sectionData, "/Predictor") != -1)
					{
						string[] widthParts = widthsInner.Split(new char[]
						{
							' '
						});
						int columns = 0;
						string[] parts = widthParts;
						for (int p = 0; p < parts.Length; p++)
						{
							string part = parts[p];
							if (part != null && !(part == ""))
							{
								columns += PdfUtil.ParseInt(part);
							}
						}
						int columnsPos = PdfUtil.IndexOf(ref sectionData, "/DecodeParms") + 12;
						columnsPos = PdfUtil.IndexOf(ref sectionData, "/Columns", columnsPos) + 8;
						sectionData.Seek(columnsPos, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar((byte)sectionData.ReadByte())) < 0)
						{
						}
						sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
						tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
						sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
						tail.Seek(0L, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar(tail.ReadByte())) > -1)
						{
							padding--;
						}
						tail.Seek(-1L, System.IO.SeekOrigin.Current);
						padding += columns.ToString().Length;
						sectionData.Seek(0L, System.IO.SeekOrigin.End);
						sectionData.Write(PdfUtil.ToAsciiBytes(columns.ToString()), 0, columns.ToString().Length);
						while (tail.Position < tail.Length)
						{
							sectionData.WriteByte((byte)tail.ReadByte());
						}
						tail.Close();
					}
				}
				// /Length is replaced by the new data size, handling an indirect 'N G R' value as
				// in WriteDocument.
				int lengthPos = PdfUtil.IndexOf(ref sectionData, "/Length") + 7;
				sectionData.Seek(lengthPos, System.IO.SeekOrigin.Begin);
				while ("1234567890".IndexOf(System.Convert.ToChar(sectionData.ReadByte())) < 0)
				{
				}
				sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
				tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
				sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
				int lengthDigits = 0;
				tail.Seek(0L, System.IO.SeekOrigin.Begin);
				try
				{
					long lengthValue = PdfUtil.ParseInt(section.Trailer["/Length"]);
					lengthDigits = lengthValue.ToString().Length;
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
					{
					}
					tail.Seek(-1L, System.IO.SeekOrigin.Current);
				}
				catch
				{
					while (System.Convert.ToChar((byte)tail.ReadByte()) != 'R')
					{
						lengthDigits++;
					}
					lengthDigits++;
				}
				padding -= lengthDigits;
				padding += entriesData.Length.ToString().Length;
				sectionData.Seek(0L, System.IO.SeekOrigin.End);
				string lengthString = entriesData.Length.ToString();
				for (int n = 0; n < lengthString.Length; n++)
				{
					char digit = lengthString[n];
					sectionData.WriteByte(System.Convert.ToByte(digit));
				}
				while (tail.Position < tail.Length)
				{
					sectionData.WriteByte((byte)tail.ReadByte());
				}
				tail.Close();
				sectionData.Seek(0L, System.IO.SeekOrigin.Begin);
				// Dictionary, optional CR LF, new entries, then the text after the old data.
				while (!this.EndsWith(ref sectionData, "stream"))
				{
					this.Output.WriteByte((byte)sectionData.ReadByte());
				}
				if (sectionData.ReadByte() == 13)
				{
					this.Output.WriteByte(13);
				}
				else
				{
					sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
				}
				if (sectionData.ReadByte() == 10)
				{
					this.Output.WriteByte(10);
				}
				else
				{
					sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
				}
				this.Output.Write(entriesData.ToArray(), 0, (int)entriesData.Length);
				entriesData.Close();
				sectionData.Seek(PdfUtil.ParseInt(section.Trailer["/Length"]), System.IO.SeekOrigin.Current);
				while (sectionData.Position != sectionData.Length)
				{
					this.Output.WriteByte((byte)sectionData.ReadByte());
				}
				sectionData.Close();
				sectionData = new System.IO.MemoryStream();
				// Look-ahead for the final startxref, rewound if another section or object
				// follows.
				while (!PdfUtil.StreamEndsWith(ref sectionData, "xref") && !PdfUtil.StreamEndsWith(ref sectionData, "obj") && this.Document.InputStream.Position != this.Document.InputStream.Length)
				{
					sectionData.WriteByte((byte)this.Document.InputStream.ReadByte());
				}
				if (PdfUtil.StreamEndsWith(ref sectionData, "startxref"))
				{
					while (!PdfUtil.StreamEndsWith(ref sectionData, "%%EOF"))
					{
						sectionData.WriteByte(this.ReadSourceByte());
					}
					sectionData.Seek(0L, System.IO.SeekOrigin.Begin);
					int startxrefPos = PdfUtil.IndexOf(ref sectionData, "startxref") + 9;
					sectionData.Seek(startxrefPos, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)sectionData.ReadByte())) < 0)
					{
					}
					sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
					tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
					sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
					tail.Seek(0L, System.IO.SeekOrigin.Begin);
					string startxrefText = "";
					char ch;
					while (true)
					{
						ch = System.Convert.ToChar((byte)tail.ReadByte());
						startxrefText += ch;
						if ("1234567890".IndexOf(ch) <= -1)
						{
							break;
						}
					}
					tail.Seek(-1L, System.IO.SeekOrigin.Current);
					startxrefText = startxrefText.Substring(0, startxrefText.Length - 1);
					long startxref = PdfUtil.ParseInt(startxrefText);
					long tableShift = 0L;
					using (System.Collections.Generic.List<long[]>.Enumerator enumerator5 = this.shifts.GetEnumerator())
					{
						while (enumerator5.MoveNext())
						{
							long[] shift = enumerator5.Current;
							if (shift[0] < startxref)
							{
								tableShift += shift[1];
							}
						}
					}
					// Here startxref accounting adds the old digit count and takes away the new
					// one.
					padding += startxref.ToString().Length;
					startxref += tableShift;
					// startxref gets delta only when it pointed past the replaced object.
					if (startxref - tableShift > offset)
					{
						startxref += delta;
					}
					padding -= startxref.ToString().Length;
					if (startxref < 0L)
					{
						padding -= startxref.ToString().Length;
						startxref = PdfUtil.ParseInt(startxrefText);
						padding += startxref.ToString().Length;
					}
					sectionData.Seek(0L, System.IO.SeekOrigin.End);
					string startxrefDigits = startxref.ToString();
					for (int n = 0; n < startxrefDigits.Length; n++)
					{
						char digit = startxrefDigits[n];
						sectionData.WriteByte(System.Convert.ToByte(digit));
					}
					while (tail.Position != tail.Length)
					{
						sectionData.WriteByte((byte)tail.ReadByte());
					}
					sectionData.Seek(0L, System.IO.SeekOrigin.Begin);
					while (sectionData.Position < sectionData.Length)
					{
						this.Output.WriteByte((byte)sectionData.ReadByte());
					}
					sectionData.Close();
				}
				else
				{
					// Rewinds so the looked-ahead bytes are copied as ordinary content.
					this.Document.InputStream.Seek(-1L * sectionData.Length, System.IO.SeekOrigin.Current);
				}
				// Filler for section k: CR LF plus the reserved spaces.
				long spaceCount = this.shifts[k][1] - 2L;
				string paddingText = "\r\n";
				while (spaceCount > 0L)
				{
					paddingText += " ";
					spaceCount -= 1L;
				}
				// Grows the filler until it holds at least padding spaces; padding itself stays
				// the same, so the positive branch below then appends padding more.
				while (padding > paddingText.Length - 2)
				{
					paddingText += " ";
				}
				if (padding < 0)
				{
					// Trimming never cuts into the CR LF pair.
					if (paddingText.Length + padding < 2)
					{
						paddingText = "\r\n";
					}
					else
					{
						paddingText = paddingText.Substring(0, paddingText.Length + padding);
					}
				}
				else
				{
					while (padding > 0)
					{
						paddingText += " ";
						padding--;
					}
				}
				// No filler when the section ended the file.
				if (this.Document.InputStream.Position != this.Document.InputStream.Length)
				{
					this.Output.Write(PdfUtil.ToAsciiBytes(paddingText), 0, paddingText.Length);
				}
			}
			else if (section.EntryType == XrefStreamWriter.EntryType2.Table)
			{
				System.IO.MemoryStream line;
				// Table lines are shifted as in WriteDocument, with delta added to offsets past
				// the object.
				for (line = this.ReadLine(); !PdfUtil.StreamContains(ref line, "trailer"); line = this.ReadLine())
				{
					string lineText = "";
					byte[] lineBytes = line.ToArray();
					for (int b = 0; b < lineBytes.Length; b++)
					{
						byte lineByte = lineBytes[b];
						lineText += System.Convert.ToChar(lineByte);
					}
					string[] parts = lineText.Split(new char[]
					{
						' '
					});
					if (parts.Length >= 3)
					{
						if (PdfUtil.StartsWithChar(parts[2], 'n') || PdfUtil.StartsWithChar(parts[2], 'f'))
						{
							// The zero-padded width of the offset field is kept.
							int width = parts[0].Length;
							long entryOffset = PdfUtil.ParseInt(parts[0]);
							long tableShift = 0L;
							using (System.Collections.Generic.List<long[]>.Enumerator enumerator6 = this.shifts.GetEnumerator())
							{
								while (enumerator6.MoveNext())
								{
									long[] shift = enumerator6.Current;
									if (shift[0] < entryOffset)
									{
										tableShift += shift[1];
									}
								}
							}
							entryOffset += tableShift;
							// Delta applies only to offsets that pointed past the replaced object.
							if (entryOffset - tableShift > offset)
							{
								entryOffset += delta;
							}
							if (entryOffset < 0L)
							{
								entryOffset = PdfUtil.ParseInt(parts[0]);
							}
							parts[0] = entryOffset.ToString();
							while (parts[0].Length < width)
							{
								parts[0] = "0" + parts[0];
							}
							lineText = parts[0] + " " + parts[1] + " " + parts[2];
						}
					}
					for (int p = 3; p < parts.Length; p++)
					{
						lineText = lineText + " " + parts[p];
					}
					this.Output.Write(PdfUtil.ToAsciiBytes(lineText), 0, lineText.Length);
				}
				// Reads on to 'startxref' or the next section's 'xref', handing the latter back to
				// the source.
				while (!PdfUtil.StreamEndsWith(ref line, "xref"))
				{
					line.WriteByte(this.ReadSourceByte());
				}
				if (!PdfUtil.StreamEndsWith(ref line, "startxref"))
				{
					this.Document.InputStream.Seek(-4L, System.IO.SeekOrigin.Current);
					line = PdfUtil.CopyRange(line, 0, (int)line.Length - 4);
				}
				// Digits lost in rewritten trailer numbers are made up with spaces before '>>'.
				int trailerPadding = 0;
				if (section.Trailer["/Prev"] != null)
				{
					long prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
					long tableShift = 0L;
					using (System.Collections.Generic.List<long[]>.Enumerator enumerator7 = this.shifts.GetEnumerator())
					{
						while (enumerator7.MoveNext())
						{
							long[] shift = enumerator7.Current;
							if (shift[0] < prev)
							{
								tableShift += shift[1];
							}
						}
					}
					trailerPadding += prev.ToString().Length;
					prev += tableShift;
					if (prev - tableShift > offset)
					{
						prev += delta;
					}
					trailerPadding -= prev.ToString().Length;
					if (prev < 0L)
					{
						trailerPadding += prev.ToString().Length;
						prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
						trailerPadding -= prev.ToString().Length;
					}
					// Splices the new /Prev number into the trailer text.
					int prevPos = PdfUtil.IndexOf(ref line, "/Prev") + 5;
					line.Seek(prevPos, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
					{
					}
					line.Seek(-1L, System.IO.SeekOrigin.Current);
					System.IO.MemoryStream trailerTail = PdfUtil.CopyFrom(line, (int)line.Position);
					line = PdfUtil.CopyRange(line, 0, (int)line.Position);
					trailerTail.Seek(0L, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)trailerTail.ReadByte())) > -1)
					{
					}
					trailerTail.Seek(-1L, System.IO.SeekOrigin.Current);
					line.Seek(0L, System.IO.SeekOrigin.End);
					string prevDigits = prev.ToString();
					for (int n = 0; n < prevDigits.Length; n++)
					{
						char digit = prevDigits[n];
						line.WriteByte(System.Convert.ToByte(digit));
					}
					while (trailerTail.Position != trailerTail.Length)
					{
						line.WriteByte((byte)trailerTail.ReadByte());
					}
					trailerTail.Close();
				}
				// /XRefStm gets the filler shift, plus delta past the object.
				if (section.Trailer["/XRefStm"] != null)
				{
					long xrefStmOffset = PdfUtil.ParseInt(section.Trailer["/XRefStm"]);
					long tableShift = 0L;
					using (System.Collections.Generic.List<long[]>.Enumerator enumerator8 = this.shifts.GetEnumerator())
					{
						while (enumerator8.MoveNext())
						{
							long[] shift = enumerator8.Current;
							if (shift[0] < xrefStmOffset)
							{
								tableShift += shift[1];
							}
						}
					}
					// The digit count is taken before shifting, and the negative check looks at
					// the unshifted value.
					trailerPadding += xrefStmOffset.ToString().Length;
					if (xrefStmOffset < 0L)
					{
						trailerPadding += xrefStmOffset.ToString().Length;
						xrefStmOffset = PdfUtil.ParseInt(section.Trailer["/XRefStm"]);
						trailerPadding -= xrefStmOffset.ToString().Length;
					}
					xrefStmOffset += tableShift;
					if (xrefStmOffset - tableShift > offset)
					{
						xrefStmOffset += delta;
					}
					trailerPadding -= xrefStmOffset.ToString().Length;
					int xrefStmPos = PdfUtil.IndexOf(ref line, "/XRefStm") + 8;
					line.Seek(xrefStmPos, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
					{
					}
					line.Seek(-1L, System.IO.SeekOrigin.Current);
					System.IO.MemoryStream trailerTail = PdfUtil.CopyFrom(line, (int)line.Position);
					line = PdfUtil.CopyRange(line, 0, (int)line.Position);
					trailerTail.Seek(0L, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)trailerTail.ReadByte())) > -1)
					{
					}
					trailerTail.Seek(-1L, System.IO.SeekOrigin.Current);
					line.Seek(0L, System.IO.SeekOrigin.End);
					string xrefStmDigits = xrefStmOffset.ToString();
					for (int n = 0; n < xrefStmDigits.Length; n++)
					{
						char digit = xrefStmDigits[n];
						line.WriteByte(System.Convert.ToByte(digit));
					}
					while (trailerTail.Position != trailerTail.Length)
					{
						line.WriteByte((byte)trailerTail.ReadByte());
					}
					trailerTail.Close();
				}
				// Splits before the last '>>' so the spaces go inside the trailer dictionary.
				int closePos = PdfUtil.LastIndexOf(ref line, ">>");
				System.IO.MemoryStream head = PdfUtil.CopyRange(line, 0, closePos);
				line = PdfUtil.CopyFrom(line, closePos);
				// The final trailer's startxref is rewritten from section.Label, with the
				// whitespace kept and the old digits skipped.
				if (PdfUtil.StreamEndsWith(ref line, "startxref"))
				{
					long labelOffset = PdfUtil.ParseInt(section.Label);
					long tableShift = 0L;
					using (System.Collections.Generic.List<long[]>.Enumerator enumerator9 = this.shifts.GetEnumerator())
					{
						while (enumerator9.MoveNext())
						{
							long[] shift = enumerator9.Current;
							if (shift[0] < labelOffset)
							{
								tableShift += shift[1];
							}
						}
					}
					trailerPadding += labelOffset.ToString().Length;
					labelOffset += tableShift;
					if (labelOffset - tableShift > offset)
					{
						labelOffset += delta;
					}
					trailerPadding -= labelOffset.ToString().Length;
					if (labelOffset < 0L)
					{
						trailerPadding += labelOffset.ToString().Length;
						labelOffset = PdfUtil.ParseInt(section.Label);
						trailerPadding -= labelOffset.ToString().Length;
					}
					// Copies whitespace from the source into line up to the first digit.
					char ch = ' ';
					while ("1234567890".IndexOf(ch) < 0)
					{
						ch = System.Convert.ToChar(this.Document.InputStream.ReadByte());
						if ("1234567890".IndexOf(ch) < 0)
						{
							line.WriteByte(System.Convert.ToByte(ch));
						}
					}
					while ("1234567890".IndexOf(ch) > -1)
					{
						ch = System.Convert.ToChar(this.Document.InputStream.ReadByte());
					}
					this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
					line.Write(PdfUtil.ToAsciiBytes(labelOffset.ToString()), 0, labelOffset.ToString().Length);
				}
				// Same ten-space allowance before '>>' as in WriteDocument.
				trailerPadding += 10;
				while (trailerPadding > 0)
				{
					head.WriteByte(System.Convert.ToByte(' '));
					trailerPadding--;
				}
				head.Seek(0L, System.IO.SeekOrigin.Begin);
				while (head.Position < head.Length)
				{
					this.Output.WriteByte((byte)head.ReadByte());
				}
				line.Seek(0L, System.IO.SeekOrigin.Begin);
				while (line.Position < line.Length)
				{
					this.Output.WriteByte((byte)line.ReadByte());
				}
				head.Close();
				line.Close();
			}
		}
		// If the object lies after every section it has not been written yet, so it is spliced in
		// here.
		if (this.Document.InputStream.Position <= offset)
		{
			while (this.Document.InputStream.Position != offset)
			{
				chunk = (int)(offset - this.Document.InputStream.Position);
				if (chunk > bufferSize)
				{
					chunk = bufferSize;
				}
				this.Document.InputStream.Read(buffer, 0, chunk);
				this.Output.Write(buffer, 0, chunk);
			}
			this.Document.InputStream.Position = objectEnd;
			this.Output.Write(PdfUtil.ToAsciiBytes(header), 0, header.Length);
			this.Output.Write(replacement.Data, 0, replacement.Data.Length);
			this.Output.Write(PdfUtil.ToAsciiBytes(footer), 0, footer.Length);
		}
		// Copies the rest of the source.
		while (this.Document.InputStream.Position < this.Document.InputStream.Length)
		{
			chunk = (int)(this.Document.InputStream.Length - this.Document.InputStream.Position);
			if (chunk > bufferSize)
			{
				chunk = bufferSize;
			}
			this.Document.InputStream.Read(buffer, 0, chunk);
			this.Output.Write(buffer, 0, chunk);
		}
	}

	/// <summary>
	/// Replaces the object at target's offset with an empty dictionary and a one-byte stream, then
	/// patches xref data the way RewriteObject does.
	/// </summary>
	public void WriteBlankObject(StreamObject target)
	{
		int generation = target.Generation;
		long offset = target.ObjectNumber;
		// Header with an empty dictionary; the header number is target.Generation and the
		// generation written is 0.
		string header = generation.ToString() + " 0 obj\n<<>>\nstream\n";
		string footer = "\nendstream\nendobj";
		// Counts the single data byte written between header and footer. Example: number 12 gives
		// 21 + 1 + 17 = 39 bytes.
		int length = header.Length + 1 + footer.Length;
		int dataLength = this.Document.GetStreamLength(target.Dictionary);
		// Same extent scan as WriteDocument: skip to '<', parse the dictionary, pass 'stream' and
		// its LF.
		this.Document.InputStream.Seek(offset, System.IO.SeekOrigin.Begin);
		while (System.Convert.ToChar(this.Document.InputStream.ReadByte()) != '<')
		{
		}
		this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
		this.Document.ReadDictionary();
		System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
		while (!PdfUtil.StreamEndsWith(ref memoryStream, "stream"))
		{
			memoryStream.WriteByte(this.ReadSourceByte());
		}
		while (!PdfUtil.StreamEndsWith(ref memoryStream, "\n"))
		{
			memoryStream.WriteByte(this.ReadSourceByte());
		}
		// Jumps over the old data and scans to 'endobj'.
		this.Document.InputStream.Seek(dataLength, System.IO.SeekOrigin.Current);
		memoryStream = new System.IO.MemoryStream();
		while (!PdfUtil.StreamEndsWith(ref memoryStream, "endobj"))
		{
			memoryStream.WriteByte(this.ReadSourceByte());
		}
		long objectEnd = this.Document.InputStream.Position;
		// Usually negative, since a short object replaces the old one; a 2000-byte object replaced
		// by 39 bytes gives -1961.
		int delta = length - (int)(objectEnd - offset);
		memoryStream.Close();
		// Repaired documents get a plain splice with no xref changes.
		if (this.Document.Repaired)
		{
			this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
			while (this.Document.InputStream.Position != offset)
			{
				this.Output.WriteByte((byte)this.Document.InputStream.ReadByte());
			}
			this.Document.InputStream.Seek(objectEnd, System.IO.SeekOrigin.Begin);
			this.Output.Write(PdfUtil.ToAsciiBytes(header), 0, header.Length);
			// The lone data byte is 0xFF.
			this.Output.Write(new byte[]
			{
				255
			}, 0, 1);
			this.Output.Write(PdfUtil.ToAsciiBytes(footer), 0, footer.Length);
			while (this.Document.InputStream.Position != this.Document.InputStream.Length)
			{
				this.Output.WriteByte((byte)this.Document.InputStream.ReadByte());
			}
			return;
		}
		System.Collections.Generic.List<XrefStreamWriter> sections = new System.Collections.Generic.List<XrefStreamWriter>();
		using (System.Collections.Generic.List<XrefStreamWriter>.Enumerator enumerator = this.Document.XrefSections.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				XrefStreamWriter current = enumerator.Current;
				int insertAt = 0;
				for (int i = 0; i < sections.Count; i++)
				{
					if (current.Size <= sections[i].Size)
					{
						break;
					}
					insertAt = i + 1;
				}
				sections.Insert(insertAt, current);
				if (current.Trailer["/XRefStm"] != null)
				{
					int streamOffset = PdfUtil.ParseInt(current.Trailer["/XRefStm"]);
					XrefStreamWriter xrefStream = new XrefStreamWriter(streamOffset);
					xrefStream.EntryType = XrefStreamWriter.EntryType2.Stream;
					this.Document.InputStream.Seek(streamOffset, System.IO.SeekOrigin.Begin);
					int streamGeneration;
					PdfDictionary dictionary;
					this.Document.ReadObject(out streamGeneration, out dictionary);
					int streamLength = this.Document.GetStreamLength(dictionary);
					this.Document.InputStream.Seek(streamOffset, System.IO.SeekOrigin.Begin);
					byte[] data = this.Document.ReadStreamOfLength(streamLength);
					xrefStream = PdfFilterDecoder.ParseXrefStream(new StreamObject(streamOffset, generation, dictionary, data), this.Document);
					xrefStream.Trailer = dictionary;
					insertAt = 0;
					for (int j = 0; j < sections.Count; j++)
					{
						if (xrefStream.Size <= sections[j].Size)
						{
							break;
						}
						insertAt = j + 1;
					}
					sections.Insert(insertAt, xrefStream);
				}
			}
		}
		// Shift list built as in RewriteObject, using the blank object's delta.
		this.shifts = XrefStreamWriter2.BuildXrefEntriesWithShift(ref sections, offset, this, delta);
		this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
		int bufferSize = 8192;
		int chunk = 0;
		byte[] buffer = new byte[bufferSize];
		for (int k = 0; k < sections.Count; k++)
		{
			XrefStreamWriter section = sections[k];
			// The blank object is spliced in before the first section at or after it.
			if (offset <= section.Size && this.Document.InputStream.Position <= offset)
			{
				while (this.Document.InputStream.Position != offset)
				{
					chunk = (int)(offset - this.Document.InputStream.Position);
					if (chunk > bufferSize)
					{
						chunk = bufferSize;
					}
					this.Document.InputStream.Read(buffer, 0, chunk);
					this.Output.Write(buffer, 0, chunk);
				}
				this.Document.InputStream.Position = objectEnd;
				this.Output.Write(PdfUtil.ToAsciiBytes(header), 0, header.Length);
				this.Output.Write(new byte[]
				{
					255
				}, 0, 1);
				this.Output.Write(PdfUtil.ToAsciiBytes(footer), 0, footer.Length);
			}
			// Copies up to the section's start.
			while (this.Document.InputStream.Position != section.Size)
			{
				chunk = (int)(section.Size - this.Document.InputStream.Position);
				if (chunk > bufferSize)
				{
					chunk = bufferSize;
				}
				this.Document.InputStream.Read(buffer, 0, chunk);
				this.Output.Write(buffer, 0, chunk);
			}
			// Xref stream rebuild, matching RewriteObject.
			if (section.EntryType == XrefStreamWriter.EntryType2.Stream)
			{
				System.IO.MemoryStream sectionData = new System.IO.MemoryStream();
				while (!PdfUtil.StreamEndsWith(ref sectionData, "endobj"))
				{
					sectionData.WriteByte(this.ReadSourceByte());
				}
				string widthsText = section.Trailer["/W"];
				widthsText = widthsText.Substring(1, widthsText.Length - 2).Trim();
				while (widthsText.IndexOf("  ") > -1)
				{
					widthsText = widthsText.Replace("  ", " ");
				}
				uint[] widths = new uint[3];
				widths[0] = (uint)PdfUtil.ParseInt(widthsText.Split(new char[]
				{
					' '
				})[0]);
				widths[1] = (uint)PdfUtil.ParseInt(widthsText.Split(new char[]
				{
					' '
				})[1]);
				widths[2] = (uint)PdfUtil.ParseInt(widthsText.Split(new char[]
				{
					' '
				})[2]);
				// Row width with the offset field widened to at least four bytes.
				uint rowSize = widths[0] + ((widths[1] < 4u) ? 4u : widths[1]) + widths[2];
				System.IO.MemoryStream entriesData = new System.IO.MemoryStream();
				using (System.Collections.Generic.List<XRefEntry>.Enumerator enumerator2 = section.Entries.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						XRefEntry xrefEntry = enumerator2.Current;
						byte[] typeBytes = new byte[(int)widths[0]];
						byte[] offsetBytes = new byte[(int)((widths[1] < 4u) ? 4u : widths[1])];
						byte[] generationBytes = new byte[(int)widths[2]];
						typeBytes[0] = xrefEntry.TypeCode;
						System.Array.Reverse(typeBytes);
						uint value = (uint)xrefEntry.Generation;
						for (int l = 0; l < generationBytes.Length; l++)
						{
							generationBytes[l] = (byte)(value & 255u);
							value >>= 8;
						}
						System.Array.Reverse(generationBytes);
						value = (uint)xrefEntry.Offset;
						if (xrefEntry.EntryType != 'c')
						{
							long tableShift = 0L;
							using (System.Collections.Generic.List<long[]>.Enumerator enumerator3 = this.shifts.GetEnumerator())
							{
								while (enumerator3.MoveNext())
								{
									long[] shift = enumerator3.Current;
									if (shift[0] < (long)(ulong)value)
									{
										tableShift += shift[1];
									}
								}
							}
							// Filler shifts first, then delta for offsets past the object.
							value = (uint)(value + (ulong)tableShift);
							if ((long)(ulong)value - tableShift > offset)
							{
								value += (uint)delta;
							}
							if (value < 0u)
							{
								value = (uint)xrefEntry.Offset;
							}
						}
						for (int m = 0; m < offsetBytes.Length; m++)
						{
							offsetBytes[m] = (byte)(value & 255u);
							value >>= 8;
						}
						System.Array.Reverse(offsetBytes);
						entriesData.Write(typeBytes, 0, typeBytes.Length);
						entriesData.Write(offsetBytes, 0, offsetBytes.Length);
						entriesData.Write(generationBytes, 0, generationBytes.Length);
					}
				}
				string filter = this.Document.GetFilterName(section.Trailer);
				int predictor = -1;
				if (section.Trailer.DecodeParms != null)
				{
					predictor = section.Trailer.DecodeParms[0].Predictor;
				}
				if (predictor >= 10)
				{
					entriesData = PdfRewriter.EncodeUpPredictor(entriesData.ToArray(), rowSize);
				}
				if (filter == "/FlateDecode")
				{
					System.IO.MemoryStream compressed = new System.IO.MemoryStream();
					ZlibCompressor compressor = new ZlibCompressor(compressed, 5);
					compressor.Write(entriesData.ToArray(), 0, (int)entriesData.Length);
					compressor.Finish();
					entriesData = compressed;
				}
				// Same padding accounting as the other rewrites.
				int padding = 0;
				string lengthText = section.Trailer["/Length"];
				padding += lengthText.Length - entriesData.Length.ToString().Length;
				padding += PdfUtil.ParseInt(lengthText) - (int)entriesData.Length;
				System.IO.MemoryStream tail;
				if (section.Trailer["/Prev"] != null)
				{
					string prevText = section.Trailer["/Prev"];
					long prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
					long tableShift = 0L;
					using (System.Collections.Generic.List<long[]>.Enumerator enumerator4 = this.shifts.GetEnumerator())
					{
						while (enumerator4.MoveNext())
						{
							long[] shift = enumerator4.Current;
							if (shift[0] < prev)
							{
								tableShift += shift[1];
							}
						}
					}
					// /Prev moves by the filler shift, plus delta when past the object.
					prev += tableShift;
					if (prev - tableShift > offset)
					{
						prev += delta;
					}
					padding += prevText.Length - prev.ToString().Length;
					if (prev < 0L)
					{
						padding -= prevText.Length - prev.ToString().Length;
						prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
					}
					int prevPos = PdfUtil.IndexOf(ref sectionData, "/Prev") + 5;
					sectionData.Seek(prevPos, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)sectionData.ReadByte())) < 0)
					{
					}
					sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
					tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
					sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
					tail.Seek(0L, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
					{
					}
					tail.Seek(-1L, System.IO.SeekOrigin.Current);
					sectionData.Seek(0L, System.IO.SeekOrigin.End);
					string prevDigits = prev.ToString();
					for (int n = 0; n < prevDigits.Length; n++)
					{
						char digit = prevDigits[n];
						sectionData.WriteByte(System.Convert.ToByte(digit));
					}
					while (tail.Position < tail.Length)
					{
						sectionData.WriteByte((byte)tail.ReadByte());
					}
					tail.Close();
				}
				// Widens /W and fixes /Columns as in the other methods.
				string widthsEntry = section.Trailer["/W"];
				if (PdfUtil.ParseInt(widthsEntry.Substring(1, widthsEntry.Length - 2).Split(new char[]
				{
					' '
				})[1]) < 4)
				{
					int widthsPos = PdfUtil.IndexOf(ref sectionData, "/W ");
					if (widthsPos == -1)
					{
						widthsPos = PdfUtil.IndexOf(ref sectionData, "/W[");
					}
					sectionData.Seek(widthsPos, System.IO.SeekOrigin.Begin);
					while (System.Convert.ToChar((byte)sectionData.ReadByte()) != '[')
					{
					}
					System.IO.MemoryStream widthsTail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
					sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
					widthsTail.Seek(0L, System.IO.SeekOrigin.Begin);
					string widthsInner = "";
					char ch = System.Convert.ToChar((byte)widthsTail.ReadByte());
					while (ch != ']')
					{
						widthsInner += ch;
						ch = System.Convert.ToChar((byte)widthsTail.ReadByte());
					}
					widthsTail.Seek(-1L, System.IO.SeekOrigin.Current);
					string newWidths = "";
					string rest = widthsInner;
					while ("1234567890".IndexOf(rest[0]) < 0)
					{
						newWidths += rest[0];
						rest = rest.Substring(1);
					}
					while ("1234567890".IndexOf(rest[0]) > -1)
					{
						newWidths += rest[0];
						rest = rest.Substring(1);
					}
					while ("1234567890".IndexOf(rest[0]) < 0)
					{
						newWidths += rest[0];
						rest = rest.Substring(1);
					}
					newWidths = newWidths + "4" + rest.Substring(1);
					widthsInner = newWidths;
					sectionData.Seek(0L, System.IO.SeekOrigin.End);
					sectionData.Write(PdfUtil.ToAsciiBytes(widthsInner), 0, widthsInner.Length);
					while (widthsTail.Position < widthsTail.Length)
					{
						sectionData.WriteByte((byte)widthsTail.ReadByte());
					}
					widthsTail.Close();
					if (PdfUtil.IndexOf(ref sectionData, "/DecodeParms") != -1 && PdfUtil.IndexOf(ref sectionData, "/Predictor") != -1)
					{
						string[] widthParts = widthsInner.Split(new char[]
						{
							' '
						});
						int columns = 0;
						string[] parts = widthParts;
						for (int p = 0; p < parts.Length; p++)
						{
							string part = parts[p];
							if (part != null && !(part == ""))
							{
								columns += PdfUtil.ParseInt(part);
							}
						}
						int columnsPos = PdfUtil.IndexOf(ref sectionData, "/DecodeParms") + 12;
						columnsPos = PdfUtil.IndexOf(ref sectionData, "/Columns", columnsPos) + 8;
						sectionData.Seek(columnsPos, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar((byte)sectionData.ReadByte())) < 0)
						{
						}
						sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
						tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
						sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
						tail.Seek(0L, System.IO.SeekOrigin.Begin);
						while ("1234567890".IndexOf(System.Convert.ToChar(tail.ReadByte())) > -1)
						{
							padding--;
						}
						tail.Seek(-1L, System.IO.SeekOrigin.Current);
						padding += columns.ToString().Length;
						sectionData.Seek(0L, System.IO.SeekOrigin.End);
						sectionData.Write(PdfUtil.ToAsciiBytes(columns.ToString()), 0, columns.ToString().Length);
						while (tail.Position < tail.Length)
						{
							sectionData.WriteByte((byte)tail.ReadByte());
						}
						tail.Close();
					}
				}
				// /Length becomes the new data size.
				int lengthPos = PdfUtil.IndexOf(ref sectionData, "/Length") + 7;
				sectionData.Seek(lengthPos, System.IO.SeekOrigin.Begin);
				while ("1234567890".IndexOf(System.Convert.ToChar(sectionData.ReadByte())) < 0)
				{
				}
				sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
				tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
				sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
				int lengthDigits = 0;
				tail.Seek(0L, System.IO.SeekOrigin.Begin);
				try
				{
					long lengthValue = PdfUtil.ParseInt(section.Trailer["/Length"]);
					lengthDigits = lengthValue.ToString().Length;
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
					{
					}
					tail.Seek(-1L, System.IO.SeekOrigin.Current);
				}
				catch
				{
					while (System.Convert.ToChar((byte)tail.ReadByte()) != 'R')
					{
						lengthDigits++;
					}
					lengthDigits++;
				}
				padding -= lengthDigits;
				padding += entriesData.Length.ToString().Length;
				sectionData.Seek(0L, System.IO.SeekOrigin.End);
				string lengthString = entriesData.Length.ToString();
				for (int n = 0; n < lengthString.Length; n++)
				{
					char digit = lengthString[n];
					sectionData.WriteByte(System.Convert.ToByte(digit));
				}
				while (tail.Position < tail.Length)
				{
					sectionData.WriteByte((byte)tail.ReadByte());
				}
				tail.Close();
				sectionData.Seek(0L, System.IO.SeekOrigin.Begin);
				// Emits dictionary, line ending, new entries and the trailing text.
				while (!this.EndsWith(ref sectionData, "stream"))
				{
					this.Output.WriteByte((byte)sectionData.ReadByte());
				}
				if (sectionData.ReadByte() == 13)
				{
					this.Output.WriteByte(13);
				}
				else
				{
					sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
				}
				if (sectionData.ReadByte() == 10)
				{
					this.Output.WriteByte(10);
				}
				else
				{
					sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
				}
				this.Output.Write(entriesData.ToArray(), 0, (int)entriesData.Length);
				entriesData.Close();
				sectionData.Seek(PdfUtil.ParseInt(section.Trailer["/Length"]), System.IO.SeekOrigin.Current);
				while (sectionData.Position != sectionData.Length)
				{
					this.Output.WriteByte((byte)sectionData.ReadByte());
				}
				sectionData.Close();
				sectionData = new System.IO.MemoryStream();
				// Look-ahead for the final startxref.
				while (!PdfUtil.StreamEndsWith(ref sectionData, "xref") && !PdfUtil.StreamEndsWith(ref sectionData, "obj") && this.Document.InputStream.Position != this.Document.InputStream.Length)
				{
					sectionData.WriteByte((byte)this.Document.InputStream.ReadByte());
				}
				if (PdfUtil.StreamEndsWith(ref sectionData, "startxref"))
				{
					while (!PdfUtil.StreamEndsWith(ref sectionData, "%%EOF"))
					{
						sectionData.WriteByte(this.ReadSourceByte());
					}
					sectionData.Seek(0L, System.IO.SeekOrigin.Begin);
					int startxrefPos = PdfUtil.IndexOf(ref sectionData, "startxref") + 9;
					sectionData.Seek(startxrefPos, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)sectionData.ReadByte())) < 0)
					{
					}
					sectionData.Seek(-1L, System.IO.SeekOrigin.Current);
					tail = PdfUtil.CopyFrom(sectionData, (int)sectionData.Position);
					sectionData = PdfUtil.CopyRange(sectionData, 0, (int)sectionData.Position);
					tail.Seek(0L, System.IO.SeekOrigin.Begin);
					string startxrefText = "";
					char ch;
					while (true)
					{
						ch = System.Convert.ToChar((byte)tail.ReadByte());
						startxrefText += ch;
						if ("1234567890".IndexOf(ch) <= -1)
						{
							break;
						}
					}
					tail.Seek(-1L, System.IO.SeekOrigin.Current);
					startxrefText = startxrefText.Substring(0, startxrefText.Length - 1);
					long startxref = PdfUtil.ParseInt(startxrefText);
					long tableShift = 0L;
					using (System.Collections.Generic.List<long[]>.Enumerator enumerator5 = this.shifts.GetEnumerator())
					{
						while (enumerator5.MoveNext())
						{
							long[] shift = enumerator5.Current;
							if (shift[0] < startxref)
							{
								tableShift += shift[1];
							}
						}
					}
					// Here startxref accounting removes the old digit count and adds the new one.
					padding -= startxref.ToString().Length;
					startxref += tableShift;
					if (startxref - tableShift > offset)
					{
						startxref += delta;
					}
					padding += startxref.ToString().Length;
					if (startxref < 0L)
					{
						padding -= startxref.ToString().Length;
						startxref = PdfUtil.ParseInt(startxrefText);
						padding += startxref.ToString().Length;
					}
					sectionData.Seek(0L, System.IO.SeekOrigin.End);
					string startxrefDigits = startxref.ToString();
					for (int n = 0; n < startxrefDigits.Length; n++)
					{
						char digit = startxrefDigits[n];
						sectionData.WriteByte(System.Convert.ToByte(digit));
					}
					while (tail.Position != tail.Length)
					{
						sectionData.WriteByte((byte)tail.ReadByte());
					}
					sectionData.Seek(0L, System.IO.SeekOrigin.Begin);
					while (sectionData.Position < sectionData.Length)
					{
						this.Output.WriteByte((byte)sectionData.ReadByte());
					}
					sectionData.Close();
				}
				else
				{
					this.Document.InputStream.Seek(-1L * sectionData.Length, System.IO.SeekOrigin.Current);
				}
				// Filler for section k: CR LF plus the reserved spaces.
				long spaceCount = this.shifts[k][1] - 2L;
				string paddingText = "\r\n";
				while (spaceCount > 0L)
				{
					paddingText += " ";
					spaceCount -= 1L;
				}
				// A padding larger than the reserved spaces is an error here, where RewriteObject
				// grows the filler instead.
				if (padding > paddingText.Length - 2)
				{
					throw new System.Exception("xrefstmpadding needs to be larger");
				}
				if (padding < 0)
				{
					// Negative padding trims the filler.
					paddingText = paddingText.Substring(0, paddingText.Length + padding);
				}
				else
				{
					while (padding > 0)
					{
						paddingText += " ";
						padding--;
					}
				}
				// No filler when the section ended the file.
				if (this.Document.InputStream.Position != this.Document.InputStream.Length)
				{
					this.Output.Write(PdfUtil.ToAsciiBytes(paddingText), 0, paddingText.Length);
				}
			}
			else if (section.EntryType == XrefStreamWriter.EntryType2.Table)
			{
				// Table rewrite matches RewriteObject.
				System.IO.MemoryStream line;
				for (line = this.ReadLine(); !PdfUtil.StreamContains(ref line, "trailer"); line = this.ReadLine())
				{
					string lineText = "";
					byte[] lineBytes = line.ToArray();
					for (int b = 0; b < lineBytes.Length; b++)
					{
						byte lineByte = lineBytes[b];
						lineText += System.Convert.ToChar(lineByte);
					}
					string[] parts = lineText.Split(new char[]
					{
						' '
					});
					if (parts.Length >= 3)
					{
						if (PdfUtil.StartsWithChar(parts[2], 'n') || PdfUtil.StartsWithChar(parts[2], 'f'))
						{
							int width = parts[0].Length;
							long entryOffset = PdfUtil.ParseInt(parts[0]);
							long tableShift = 0L;
							using (System.Collections.Generic.List<long[]>.Enumerator enumerator6 = this.shifts.GetEnumerator())
							{
								while (enumerator6.MoveNext())
								{
									long[] shift = enumerator6.Current;
									if (shift[0] < entryOffset)
									{
										tableShift += shift[1];
									}
								}
							}
							entryOffset += tableShift;
							if (entryOffset - tableShift > offset)
							{
								entryOffset += delta;
							}
							if (entryOffset < 0L)
							{
								entryOffset = PdfUtil.ParseInt(parts[0]);
							}
							parts[0] = entryOffset.ToString();
							while (parts[0].Length < width)
							{
								parts[0] = "0" + parts[0];
							}
							lineText = parts[0] + " " + parts[1] + " " + parts[2];
						}
					}
					for (int p = 3; p < parts.Length; p++)
					{
						lineText = lineText + " " + parts[p];
					}
					this.Output.Write(PdfUtil.ToAsciiBytes(lineText), 0, lineText.Length);
				}
				while (!PdfUtil.StreamEndsWith(ref line, "xref"))
				{
					line.WriteByte(this.ReadSourceByte());
				}
				// Hands a next section's 'xref' back to the source.
				if (!PdfUtil.StreamEndsWith(ref line, "startxref"))
				{
					this.Document.InputStream.Seek(-4L, System.IO.SeekOrigin.Current);
					line = PdfUtil.CopyRange(line, 0, (int)line.Length - 4);
				}
				int trailerPadding = 0;
				// /Prev shift and splice, with delta past the object.
				if (section.Trailer["/Prev"] != null)
				{
					long prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
					long tableShift = 0L;
					using (System.Collections.Generic.List<long[]>.Enumerator enumerator7 = this.shifts.GetEnumerator())
					{
						while (enumerator7.MoveNext())
						{
							long[] shift = enumerator7.Current;
							if (shift[0] < prev)
							{
								tableShift += shift[1];
							}
						}
					}
					trailerPadding += prev.ToString().Length;
					prev += tableShift;
					if (prev - tableShift > offset)
					{
						prev += delta;
					}
					trailerPadding -= prev.ToString().Length;
					if (prev < 0L)
					{
						trailerPadding += prev.ToString().Length;
						prev = PdfUtil.ParseInt(section.Trailer["/Prev"]);
						trailerPadding -= prev.ToString().Length;
					}
					int prevPos = PdfUtil.IndexOf(ref line, "/Prev") + 5;
					line.Seek(prevPos, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
					{
					}
					line.Seek(-1L, System.IO.SeekOrigin.Current);
					System.IO.MemoryStream trailerTail = PdfUtil.CopyFrom(line, (int)line.Position);
					line = PdfUtil.CopyRange(line, 0, (int)line.Position);
					trailerTail.Seek(0L, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)trailerTail.ReadByte())) > -1)
					{
					}
					trailerTail.Seek(-1L, System.IO.SeekOrigin.Current);
					line.Seek(0L, System.IO.SeekOrigin.End);
					string prevDigits = prev.ToString();
					for (int n = 0; n < prevDigits.Length; n++)
					{
						char digit = prevDigits[n];
						line.WriteByte(System.Convert.ToByte(digit));
					}
					while (trailerTail.Position != trailerTail.Length)
					{
						line.WriteByte((byte)trailerTail.ReadByte());
					}
					trailerTail.Close();
				}
				// /XRefStm shift and splice.
				if (section.Trailer["/XRefStm"] != null)
				{
					long xrefStmOffset = PdfUtil.ParseInt(section.Trailer["/XRefStm"]);
					long tableShift = 0L;
					using (System.Collections.Generic.List<long[]>.Enumerator enumerator8 = this.shifts.GetEnumerator())
					{
						while (enumerator8.MoveNext())
						{
							long[] shift = enumerator8.Current;
							if (shift[0] < xrefStmOffset)
							{
								tableShift += shift[1];
							}
						}
					}
					trailerPadding += xrefStmOffset.ToString().Length;
					if (xrefStmOffset < 0L)
					{
						trailerPadding += xrefStmOffset.ToString().Length;
						xrefStmOffset = PdfUtil.ParseInt(section.Trailer["/XRefStm"]);
						trailerPadding -= xrefStmOffset.ToString().Length;
					}
					xrefStmOffset += tableShift;
					if (xrefStmOffset - tableShift > offset)
					{
						xrefStmOffset += delta;
					}
					trailerPadding -= xrefStmOffset.ToString().Length;
					int xrefStmPos = PdfUtil.IndexOf(ref line, "/XRefStm") + 8;
					line.Seek(xrefStmPos, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
					{
					}
					line.Seek(-1L, System.IO.SeekOrigin.Current);
					System.IO.MemoryStream trailerTail = PdfUtil.CopyFrom(line, (int)line.Position);
					line = PdfUtil.CopyRange(line, 0, (int)line.Position);
					trailerTail.Seek(0L, System.IO.SeekOrigin.Begin);
					while ("1234567890".IndexOf(System.Convert.ToChar((byte)trailerTail.ReadByte())) > -1)
					{
					}
					trailerTail.Seek(-1L, System.IO.SeekOrigin.Current);
					line.Seek(0L, System.IO.SeekOrigin.End);
					string xrefStmDigits = xrefStmOffset.ToString();
					for (int n = 0; n < xrefStmDigits.Length; n++)
					{
						char digit = xrefStmDigits[n];
						line.WriteByte(System.Convert.ToByte(digit));
					}
					while (trailerTail.Position != trailerTail.Length)
					{
						line.WriteByte((byte)trailerTail.ReadByte());
					}
					trailerTail.Close();
				}
				// Spaces go in before the trailer's last '>>'.
				int closePos = PdfUtil.LastIndexOf(ref line, ">>");
				System.IO.MemoryStream head = PdfUtil.CopyRange(line, 0, closePos);
				line = PdfUtil.CopyFrom(line, closePos);
				// Final trailer: startxref comes from section.Label, shifted.
				if (PdfUtil.StreamEndsWith(ref line, "startxref"))
				{
					long labelOffset = PdfUtil.ParseInt(section.Label);
					long tableShift = 0L;
					using (System.Collections.Generic.List<long[]>.Enumerator enumerator9 = this.shifts.GetEnumerator())
					{
						while (enumerator9.MoveNext())
						{
							long[] shift = enumerator9.Current;
							if (shift[0] < labelOffset)
							{
								tableShift += shift[1];
							}
						}
					}
					trailerPadding += labelOffset.ToString().Length;
					labelOffset += tableShift;
					if (labelOffset - tableShift > offset)
					{
						labelOffset += delta;
					}
					trailerPadding -= labelOffset.ToString().Length;
					if (labelOffset < 0L)
					{
						trailerPadding += labelOffset.ToString().Length;
						labelOffset = PdfUtil.ParseInt(section.Label);
						trailerPadding -= labelOffset.ToString().Length;
					}
					char ch = ' ';
					while ("1234567890".IndexOf(ch) < 0)
					{
						ch = System.Convert.ToChar(this.Document.InputStream.ReadByte());
						if ("1234567890".IndexOf(ch) < 0)
						{
							line.WriteByte(System.Convert.ToByte(ch));
						}
					}
					while ("1234567890".IndexOf(ch) > -1)
					{
						ch = System.Convert.ToChar(this.Document.InputStream.ReadByte());
					}
					this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
					line.Write(PdfUtil.ToAsciiBytes(labelOffset.ToString()), 0, labelOffset.ToString().Length);
				}
				// Ten spaces plus any digits lost.
				trailerPadding += 10;
				while (trailerPadding > 0)
				{
					head.WriteByte(System.Convert.ToByte(' '));
					trailerPadding--;
				}
				head.Seek(0L, System.IO.SeekOrigin.Begin);
				while (head.Position < head.Length)
				{
					this.Output.WriteByte((byte)head.ReadByte());
				}
				line.Seek(0L, System.IO.SeekOrigin.Begin);
				while (line.Position < line.Length)
				{
					this.Output.WriteByte((byte)line.ReadByte());
				}
				head.Close();
				line.Close();
			}
		}
		// Splices the blank object in when it lies after every section.
		if (this.Document.InputStream.Position <= offset)
		{
			while (this.Document.InputStream.Position != offset)
			{
				chunk = (int)(offset - this.Document.InputStream.Position);
				if (chunk > bufferSize)
				{
					chunk = bufferSize;
				}
				this.Document.InputStream.Read(buffer, 0, chunk);
				this.Output.Write(buffer, 0, chunk);
			}
			this.Document.InputStream.Position = objectEnd;
			this.Output.Write(PdfUtil.ToAsciiBytes(header), 0, header.Length);
			this.Output.Write(new byte[]
			{
				255
			}, 0, 1);
			this.Output.Write(PdfUtil.ToAsciiBytes(footer), 0, footer.Length);
		}
		// Copies the rest of the source.
		while (this.Document.InputStream.Position < this.Document.InputStream.Length)
		{
			chunk = (int)(this.Document.InputStream.Length - this.Document.InputStream.Position);
			if (chunk > bufferSize)
			{
				chunk = bufferSize;
			}
			this.Document.InputStream.Read(buffer, 0, chunk);
			this.Output.Write(buffer, 0, chunk);
		}
	}

	/// <summary>
	/// Parameterless callback type for Progress; it carries no count, so a handler has to track
	/// progress itself.
	/// </summary>
	public delegate void ProgressHandler();

	/// <summary>
	/// Orders long[] records by their first element, the start offset.
	/// </summary>
	private class OffsetComparer : System.Collections.Generic.IComparer<long[]>
	{
		public int Compare(long[] x, long[] y)
		{
			// Returns only the sign of the difference, avoiding the truncation that casting the
			// long difference to int could cause.
			long difference = x[0] - y[0];
			if (difference > 0L)
			{
				return 1;
			}
			if (difference < 0L)
			{
				return -1;
			}
			return 0;
		}
	}
}
