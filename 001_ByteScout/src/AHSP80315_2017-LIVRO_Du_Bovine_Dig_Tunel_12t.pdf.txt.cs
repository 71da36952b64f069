/*
 * Serializes the objects held by a ResourceBuilder into a PDF-style file: a header, each numbered
 * object from segment 1 on, a cross-reference table of fixed-width entries, the trailer dictionary
 * and a startxref/%%EOF tail. WriteObjects records each segment's Offset as it writes it, and
 * WriteXrefTable reads those offsets back, so they must run in that order. When a segment's Depth
 * matches blockIndex, WriteObjects writes it through PdfEncryptionDictionary, which yields a
 * position and a ranges array. Once the file is complete, WriteTo can seek back and overwrite that
 * position with the ranges before handing the stream to SegmentReader.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;

internal class CacheFileWriter
{
	public CacheFileWriter(ResourceBuilder builder, OutputMode mode)
	{
		this.builder = builder;
		this.mode = mode;
	}

	public int BlockIndex
	{
		get
		{
			return this.blockIndex;
		}
		set
		{
			this.blockIndex = value;
		}
	}

	/// <summary>
	/// FileMode.Create truncates any existing file, and the stream is closed only after WriteTo
	/// returns.
	/// </summary>
	public void SaveToFile(string path)
	{
		this.EnsureDirectory(path);
		FileStream fileStream = new FileStream(path, FileMode.Create);
		this.WriteTo(fileStream);
		fileStream.Close();
	}

	public void WriteTo(Stream stream)
	{
		string text = ResourceStrings.DecodeString("", 63660);
		stream.Write(Encoding.Default.GetBytes(text), 0, text.Length);
		PdfDictionary2 trailer = this.builder.BuildNode();
		this.WriteObjects(stream);
		this.WriteXrefTable(stream);
		this.WriteTrailerDictionary(stream, trailer);
		this.WriteTrailer(stream);
		// After everything is written, every segment but the first has its Depth reset to -1, the
		// same value blockIndex starts with.
		int count = this.builder.Segments.Count;
		for (int j = 1; j < count; j++)
		{
			this.builder.Segments[j].Value.Depth = -1;
		}
		string a = "7D6E3E1B3E1B72217F16";
		stream.Write(Encoding.ASCII.GetBytes(a), 0, a.Length);
		// The patch step runs only when blockIndex is above zero and a reader has been assigned to
		// index, so the default of -1 skips it.
		if (this.blockIndex <= 0 || this.index == null)
		{
			return;
		}
		// The last range becomes the byte count from ranges[2] to the end of the stream. For
		// example, ranges[2] = 5000 in an 8000-byte stream gives 3000, so this needs a seekable
		// stream whose length is final.
		this.ranges[3] = (int)(stream.Length - this.ranges[2]);
		// Seeking back writes over the existing bytes at rangeOffset rather than inserting them:
		// '[' first, then each value as invariant-culture digits followed by a space, then ']'.
		stream.Position = rangeOffset;
		stream.WriteByte(91);
		int num = 0;
		while (num < this.ranges.Length)
		{
			string text2 = this.ranges[num].ToString(CultureInfo.InvariantCulture);
			int k = 0;
			while (k < text2.Length)
			{
				stream.WriteByte((byte)text2[k]);
				k++;
			}
			stream.WriteByte(32);
			num++;
		}
		stream.WriteByte(93);
		SegmentReader reader = new SegmentReader(stream, this.ranges, this.index);
		reader.Process();
	}

	private void EnsureDirectory(string path)
	{
		// Only backslash separators are recognised. A path with none, or whose only backslash
		// comes first, creates nothing, while out\a.pdf creates out.
		int num = path.LastIndexOf('\\');
		if (num == -1)
		{
			return;
		}
		string directory = path.Substring(0, num);
		if (directory == "")
		{
			return;
		}
		if (!Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}
	}

	private void WriteObjects(Stream stream)
	{
		int count = this.builder.Segments.Count;
		byte[] array = Encoding.ASCII.GetBytes("\nendobj\n");
		WriteContext context = default(WriteContext);
		context.output = stream;
		context.ready = false;
		context.outputBuffer = new MemoryStream(4096);
		context.scratchBuffer = new MemoryStream(1024);
		context.mode = this.mode;
		context.filter = this.builder.Header;
		// When a Header is present, the last segment is held back from the loop and written
		// afterwards with no filter and ready set.
		if (this.builder.Header != null)
		{
			count--;
		}
		// Segment 0 is never written as an object, and the xref table marks it as the free entry.
		for (int j = 1; j < count; j++)
		{
			Segment4 segment = this.builder.Segments[j];
			// The offset is taken before the object number is written, so it points at the
			// object's first byte.
			segment.Offset = (int)stream.Position;
			string a = j.ToString() + ResourceStrings.DecodeString("", 58960);
			stream.Write(Encoding.ASCII.GetBytes(a), 0, a.Length);
			context.parmOffset = j;
			if (segment.Value.Depth == this.blockIndex)
			{
				this.rangeOffset = PdfEncryptionDictionary.WriteDictionary(context, segment.Value as PdfDictionary2, out this.ranges);
			}
			else
			{
				segment.Value.Accept(context);
			}
			stream.Write(array, 0, array.Length);
		}
		if (this.builder.Header != null)
		{
			context.filter = null;
			context.ready = true;
			Segment4 segment2 = this.builder.Segments[count];
			segment2.Offset = (int)stream.Position;
			string a2 = count.ToString() + ResourceStrings.DecodeString("", 58960);
			stream.Write(Encoding.ASCII.GetBytes(a2), 0, a2.Length);
			segment2.Value.Accept(context);
			stream.Write(array, 0, array.Length);
		}
		context.outputBuffer.Dispose();
		context.scratchBuffer.Dispose();
	}

	private void WriteXrefTable(Stream stream)
	{
		// Saved here so that WriteTrailer can write it on the startxref line.
		this.xrefOffset = stream.Position;
		string text = ResourceStrings.DecodeString("", 59809) + this.builder.Segments.Count.ToString() + ResourceStrings.DecodeString("", 59378);
		stream.Write(Encoding.ASCII.GetBytes(text), 0, text.Length);
		int count = this.builder.Segments.Count;
		byte[] array = new byte[10];
		byte[] array2 = new byte[5];
		int num2 = 0;
		// Each entry is 20 bytes: a ten-digit offset, a space, a five-digit Length, a space, 'f'
		// for entry 0 or 'n' otherwise, then CR LF.
		while (num2 < count)
		{
			this.FormatLong(this.builder.Segments[num2].Offset, array);
			stream.Write(array, 0, array.Length);
			stream.WriteByte(32);
			this.FormatInt(this.builder.Segments[num2].Length, array2);
			stream.Write(array2, 0, array2.Length);
			stream.WriteByte(32);
			if (num2 != 0)
			{
				stream.WriteByte(110);
			}
			else
			{
				stream.WriteByte(102);
			}
			stream.WriteByte(13);
			stream.WriteByte(10);
			num2++;
		}
	}

	private void WriteTrailerDictionary(Stream stream, PdfDictionary2 trailer)
	{
		string text = ResourceStrings.DecodeString("", 61241);
		stream.Write(Encoding.ASCII.GetBytes(text), 0, text.Length);
		// A fresh context with no buffers or mode writes the trailer straight to the stream.
		WriteContext context = new WriteContext(stream);
		context.ready = false;
		trailer.Accept(context);
		stream.Write(Encoding.ASCII.GetBytes("\n"), 0, 1);
	}

	private void WriteTrailer(Stream stream)
	{
		string text = "startxref\n";
		text = text + this.xrefOffset.ToString() + "\n%%EOF\n";
		stream.Write(Encoding.ASCII.GetBytes(text), 0, text.Length);
	}

	/// <summary>
	/// Fills the whole buffer from the right with zero-padded decimal digits. For example, 1234
	/// into 10 bytes gives 0000001234, and digits beyond the buffer's width are dropped.
	/// </summary>
	private void FormatLong(long value, byte[] buffer)
	{
		int num = buffer.Length - 1;
		while (num >= 0)
		{
			buffer[num] = (byte)(value % 10L + 48L);
			value /= 10L;
			num--;
		}
	}

	private void FormatInt(int value, byte[] buffer)
	{
		int num = buffer.Length - 1;
		while (num >= 0)
		{
			buffer[num] = (byte)(value % 10 + 48);
			value /= 10;
			num--;
		}
	}

	private readonly ResourceBuilder builder;

	private long xrefOffset;

	private readonly OutputMode mode;

	private int[] ranges;

	internal PdfDocumentReader index;

	private int blockIndex = -1;

	private int rangeOffset = -1;
}
