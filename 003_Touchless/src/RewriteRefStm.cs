/*
 * Copies a PDF from file.Source to output, swapping one or more stream objects for new bytes and
 * then repairing every byte offset that the size change moves. Each rewrite first measures the old
 * object span, from its offset to the end of "endobj". Unless file.IsNewXref, it then gathers the
 * cross-reference sections sorted by offset and gets posList from XrefBuilder. A single forward
 * pass copies source bytes, emits replacement objects in place of old spans, and re-emits each
 * section with shifted offsets, /Prev, /XRefStm, /Length, /W and startxref values. Space padding
 * after each section absorbs changes in digit counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;

internal class RewriteRefStm : IDisposable
{
	/// <summary>
	/// Destination for every rewrite. It is only written, never sought or read, so bytes go out
	/// strictly in file order and the caller owns it.
	/// </summary>
	public Stream output;
	/// <summary>
	/// Source document. Its Source stream position is shared state moved by every helper here, so
	/// each method reseeks before it scans.
	/// </summary>
	public PdfDocument file;
	/// <summary>
	/// Set by XrefBuilder at the start of a rewrite. Entry [0] is a file position and entry [1] is
	/// an amount added to any offset lying past that position. Entry i also sets the base padding
	/// written after the i-th sorted xref section, so the list must have at least as many entries
	/// as that section list.
	/// </summary>
	List<long[]> posList;
	/// <summary>
	/// Optional callback, checked for null before each call.
	/// </summary>
	public ProgressCallback Progress;
	public delegate void ProgressCallback();

	/// <summary>
	/// Only stores the two references and reads nothing; the caller must keep rafc.Source open and
	/// seekable for each rewrite call.
	/// </summary>
	public RewriteRefStm(PdfDocument rafc, Stream outputc)
	{
		this.file = rafc;
		output = outputc;
	}


	/// <summary>
	/// Drops the Progress callback only; neither output nor file is closed here, so their owner
	/// must dispose them.
	/// </summary>
	public void Dispose()
	{
		Progress = null;
	}

	/// <summary>
	/// Tests whether the bytes just before doc.Position spell e, then restores the position. For
	/// example, with "...stream" read and Position at 100, it seeks to 94, compares six bytes,
	/// returns to 100 and answers true.
	/// </summary>
	bool Matches(ref MemoryStream doc, string e)
	{
		long j = doc.Position;
		long k = e.Length;
		// Fewer bytes have been read than e holds, so e cannot end here; seeking back would go
		// before the start of doc.
		if (j < k)
			return false;
		// Saved so both exits leave doc where the caller's copy loop expects it.
		int i = (int)doc.Position;
		byte[] b = PdfHelpers.ConvertToBytes(e);
		// Backs up by the encoded length, which is the length of e because ConvertToBytes is used
		// as one byte per character throughout this class.
		doc.Seek(-1 * b.Length, SeekOrigin.Current);
		for (int f = 0; f < b.Length; f++)
		{
			if (b[f] != doc.ReadByte())
			{
				// Restores the position on a mismatch as well, so the caller can read the next
				// byte and try again.
				doc.Seek(i, SeekOrigin.Begin);
				return false;
			}
		}
		doc.Seek(i, SeekOrigin.Begin);
		return true;
	}

	/// <summary>
	/// Turns ReadByte's -1 into EndOfStreamException, so keyword scans built on it stop at end of
	/// file instead of storing a cast 255 and looping.
	/// </summary>
	private byte ReadSourceByte()
	{
		int b = file.Source.ReadByte();
		if (b < 0)
			throw new EndOfStreamException();
		return (byte)b;
	}

	/// <summary>
	/// Reads one source line including its ending and leaves file.Source just past it. It is used
	/// to walk classic xref table lines one at a time.
	/// </summary>
	MemoryStream CRLFRead()
	{
		MemoryStream returnme = new MemoryStream();
		byte b = ReadSourceByte();
		// Stops at the first CR or LF, so a line ending in CR LF is split into its body plus a
		// two-byte ending below.
		while (b != 13 && b != 10)
		{
			returnme.WriteByte(b);
			b = ReadSourceByte();
		}
		// Keeps the terminator so the rewritten line can be written back with its original ending
		// and the same length.
		returnme.WriteByte(b);
		// A LF right after the terminator is kept as part of the same ending; any other byte is
		// pushed back by one seek for the next read.
		if (file.Source.ReadByte() == '\x000A')
		{
			returnme.WriteByte((byte)(char)10);
		}
		else
		{
			file.Source.Seek(-1, SeekOrigin.Current);
		}
		return returnme;
	}

	/// <summary>
	/// Same line reader as CRLFRead, but it builds a string one Convert.ToChar per byte and starts
	/// its loop with a space so the first read always happens.
	/// </summary>
	string CRLFReadString()
	{
		StringBuilder returnme = new StringBuilder();
		char c = ' ';
		while (c != 13 && c != 10)
		{
			c = Convert.ToChar(file.Source.ReadByte());
			returnme.Append(c);
		}
		if (Convert.ToChar(file.Source.ReadByte()) == '\x000A')
		{
			returnme.Append('\x000A');
		}
		else
		{
			file.Source.Seek(-1, SeekOrigin.Current);
		}
		return returnme.ToString();
	}

	/// <summary>
	/// Re-encodes raw rows with the PNG Up predictor used by PDF predictor values of 10 and up.
	/// Each row of columns bytes is prefixed with tag 2 and stored as its difference from the row
	/// above. For example, with columns 3 and pixels 1,2,3,4,6,8, it writes 2,1,2,3 then 2,3,4,5.
	/// pixels.Length must be a multiple of columns and at least columns, or an Array.Copy throws.
	/// </summary>
	public static MemoryStream UndoPredictor(byte[] pixels, uint columns)
	{
		MemoryStream ms = new MemoryStream();
		byte[] input = new byte[columns];
		byte[] output2 = new byte[columns];
		// The first row is written unchanged, because its upper neighbour counts as all zeros.
		Array.Copy(pixels, 0, input, 0, (int)columns);
		ms.WriteByte(2);
		ms.Write(input, 0, (int)columns);
		// m is the start of the next row; rows follow until all of pixels is used.
		uint m = columns;
		while (m < pixels.Length)
		{
			Array.Clear(output2, 0, (int)columns);
			Array.Copy(pixels, (int)m, output2, 0, (int)columns);
			for (int i = 0; i < columns; i++)
			{
				// Byte-wise subtraction wraps modulo 256, as the Up filter needs.
				output2[i] = (byte)(output2[i] - input[i]);
			}
			for (int j = 0; j < columns; j++)
			{
				// Adding the difference back restores the raw current row, which becomes the
				// "above" row for the next one.
				input[j] = (byte)(output2[j] + input[j]);
			}
			ms.WriteByte(2);
			ms.Write(output2, 0, (int)columns);
			m += columns;
		}
		return ms;
	}

	/// <summary>
	/// Replaces every stream in xref whose visited flag is false with an image stream from
	/// ConvertRawImage, then copies the whole file to output with all offsets corrected. visited
	/// must be at least as long as xref.
	/// </summary>
	public void RewriteObjects(List<PdfStream> xref, bool[] visited)
	{
		String endstr;

		// Shared trailer for every written replacement; its 17 characters are also counted into
		// each new length, so the text here and the length sum must stay in step.
		endstr = "\nendstream\nendobj";
		MemoryStream doc;
		// One 5 by 5 bitmap is reused for every conversion in this call.
		Bitmap bit = new Bitmap(5,5,PixelFormat.Format32bppArgb);
		int j = 0;
		// Each entry is {old start, old end just past "endobj", object number, new length minus
		// old length}, in that order; later code reads them by index.
		List<long[]> newnewposlist = new List<long[]>();
		// Maps object number to its stream for the write pass. Add throws ArgumentException on a
		// repeated number, so the unvisited streams must have distinct numbers.
		Dictionary<long, PdfStream> newposdict = new Dictionary<long, PdfStream>();
		for (int o = 0; o < xref.Count; o++)
		{
			if (visited[o])
				continue;
			// j counts processed objects, so Progress fires on the 1st, 11th, 21st and so on.
			if (j++ % 10 == 0 && Progress != null)
				Progress();
			long filepos = xref[o].Offset;
			// Converted here only to measure the new object. It is converted again at write time,
			// and that result must have the same byte length or every shifted offset is wrong.
			PdfStream srm = new PdfImage(bit, PdfImage.ImageFilter.Flate) { CenterImage = false, BackgroundColor = Color.White, KeepAspectRatio = false }.ConvertRawImage(xref[o], file, 5, 5);
			// For example, object 12 with an 80-character dictionary gives 9 + 80 + 8 = 97
			// characters of header; 200 data bytes and 17 trailer characters make slen 314.
			int slen = (xref[o].Number.ToString() + " 0 obj\n" + srm.Dictionary.ToString() + "\nstream\n").Length;
			slen += srm.Data.Length;
			slen += endstr.Length;
			// Length of the old stream data, taken from the dictionary, so the scan can jump over
			// the binary data instead of searching it.
			int diff = file.GetStreamLength(xref[o].Dictionary);
			file.Source.Seek(filepos, SeekOrigin.Begin);
			// Skips "N G obj" to the dictionary's opening '<'; the seek back lets ReadDictionary
			// start on it and consume the whole dictionary.
			while (Convert.ToChar(file.Source.ReadByte()) != '<')
				;
			file.Source.Seek(-1, SeekOrigin.Current);
			file.ReadDictionary();
			doc = new MemoryStream();
			// Reads through the "stream" keyword and then to the next LF, leaving the position on
			// the first data byte.
			while (!PdfHelpers.EndsWith(ref doc, "stream"))
			{
				doc.WriteByte(ReadSourceByte());
			}
			while (!PdfHelpers.EndsWith(ref doc, "\n"))
			{
				doc.WriteByte(ReadSourceByte());
			}
			// Jumps over the old data so "endobj" is searched only after it, where binary data
			// cannot cause a false match.
			file.Source.Seek(diff, SeekOrigin.Current);
			doc = new MemoryStream();
			while (!PdfHelpers.EndsWith(ref doc, "endobj"))
			{
				doc.WriteByte(ReadSourceByte());
			}
			// Old span end, just past "endobj"; the bytes up to it are dropped from the output.
			long endobjend = (int)file.Source.Position;
			doc.Close();
			// For example, an old span from 1000 to 1500 (500 bytes) with slen 314 gives -186,
			// which is added to every offset past 1000.
			long lenoff = slen - (endobjend - filepos);
			newnewposlist.Add(new long[] { filepos, endobjend, xref[o].Number, lenoff });
			newposdict.Add(xref[o].Number, xref[o]);
		}
		// The write passes move forward only, so replaced spans must be in ascending start order.
		newnewposlist.Sort(new OffsetComparer());
		// Without offset repair, or with nothing to replace (in which case the file is copied as
		// is), the spans are simply spliced.
		if (file.IsNewXref || newnewposlist.Count < 1)
		{
			int h = 0;
			file.Source.Seek(0, SeekOrigin.Begin);
			for (; h < newnewposlist.Count; h++)
			{
				if (h % 10 == 0 && Progress != null)
					Progress();
				long[] currentlon = newnewposlist[h];
				long posbegin = currentlon[0];
				long posend = currentlon[1];
				// Copies byte by byte up to the span; this relies on spans being sorted and not
				// overlapping.
				while (file.Source.Position != posbegin)
				{
					output.WriteByte((byte)file.Source.ReadByte());
				}
				// Resumes after the old span, so the old object is never copied.
				file.Source.Seek(posend, SeekOrigin.Begin);
				PdfStream currentstream = newposdict[currentlon[2]];
				PdfStream nnstream = new PdfImage(bit, PdfImage.ImageFilter.Flate) { CenterImage = false, BackgroundColor = Color.White, KeepAspectRatio = false }.ConvertRawImage(currentstream, file, 5, 5);
				String beginstr = currentstream.Number.ToString()
					+ " 0 obj\n" + nnstream.Dictionary.ToString()
					+ "\nstream\n";
				output.Write(PdfHelpers.ConvertToBytes(beginstr), 0, beginstr.Length);
				output.Write(nnstream.Data, 0, nnstream.Data.Length);
				output.Write(PdfHelpers.ConvertToBytes(endstr), 0, endstr.Length);
			}
			// Copies everything after the last span unchanged.
			while (file.Source.Position != file.Source.Length)
			{
				output.WriteByte((byte)file.Source.ReadByte());
			}
			return;
		}
		// Cross-reference sections are collected in ascending offset order by an insertion sort,
		// as the merge pass below needs.
		List<XrefEntry> newposlist = new List<XrefEntry>();
		foreach (XrefEntry pr in file.Xrefs)
		{
			int i2 = 0;
			// i2 ends as the index of the first section whose offset is at least pr.Offset, so pr
			// goes before equal offsets.
			for (int j2 = 0; j2 < newposlist.Count; j2++)
			{
				if (pr.Offset <= newposlist[j2].Offset)
					break;
				i2 = j2 + 1;
			}
			newposlist.Insert(i2, pr);
			// A trailer with /XRefStm points at an xref stream that file.Xrefs does not list, so
			// it is read and parsed here to get its entries and dictionary.
			if (pr.Dictionary["/XRefStm"] != null)
			{
				int offset = PdfHelpers.GetIntegerValue(pr.Dictionary["/XRefStm"]);
				XrefEntry newCrossRef = new XrefEntry(offset);
				newCrossRef.Type = XrefEntry.EntryType.Stream;
				file.Source.Seek(offset, SeekOrigin.Begin);
				int number2;
				PdfDictionary xen;
				// Reads the object number and dictionary at the stream's offset; its length then
				// sizes the chunk read from the same start.
				file.ReadObjectHeader(out number2, out xen);
				int newoffSetval = file.GetStreamLength(xen);
				file.Source.Seek(offset, SeekOrigin.Begin);
				byte[] builder = file.ReadChunk(newoffSetval);
				newCrossRef = StreamDecoder.ParseXrefStream(new PdfStream
					(offset, number2, xen, builder), file);
				// Keeps the original dictionary, whose /W, /Length, /Prev and /DecodeParms text
				// the rewrite edits below.
				newCrossRef.Dictionary = xen;
				i2 = 0;
				//in order
				for (int j2 = 0; j2 < newposlist.Count; j2++)
				{
					if (newCrossRef.Offset <= newposlist[j2].Offset)
						break;
					i2 = j2 + 1;
				}
				newposlist.Insert(i2, newCrossRef);
			}
		}
		// newposlist and the replaced spans together decide how far every offset moves.
		posList = XrefBuilder.CreateFromXref(ref newposlist, newnewposlist, this);
		//reset for reading
		file.Source.Seek(0, SeekOrigin.Begin);
		// Gaps between edits are copied in chunks of at most this many bytes.
		int size = 8192;
		int m = 0;
		byte[] b2 = new byte[size];
		int p = 0;
		int q = 0;
		// Both lists are read at index 0, so newposlist must not be empty; the replaced span list
		// is not empty here because the empty case returned above.
		XrefEntry currentxref = newposlist[q];
		long[] imagepos = newnewposlist[p];
		// Merges the sorted sections and sorted replaced spans in file order, handling whichever
		// comes next and advancing q or p.
		while (q < newposlist.Count || p < newnewposlist.Count)
		{
			if (p % 10 == 0 && Progress != null)
				Progress();
			// When one list is used up, its last item stays current; the position checks keep it
			// from being handled twice.
			if (q < newposlist.Count)
				currentxref = newposlist[q];
			if (p < newnewposlist.Count)
				imagepos = newnewposlist[p];
			long imagebegin = imagepos[0];
			long imageend = imagepos[1];
			// A replaced span that starts before the current section, and that has not been passed
			// yet, is written first.
			if (imagebegin < currentxref.Offset && file.Source.Position <= imagebegin)
			{
				while (file.Source.Position != imagebegin)
				{
					// Copies min(remaining, 8192) bytes per read; Read may return fewer, and the
					// loop repeats until the span start is reached.
					m = (int)(imagebegin - file.Source.Position);
					if (m > size)
						m = size;
					// A read of zero or less means the span start lies past end of file, so this
					// throws EndOfStreamException.
					m = file.Source.Read(b2, 0, m);
					if (m <= 0)
						throw new EndOfStreamException();
					output.Write(b2, 0, m);
				}
				// Skips the old object and then writes the replacement with the same header, data
				// and trailer that slen measured.
				file.Source.Position = imageend;
				PdfStream imagestream = newposdict[imagepos[2]];
				PdfStream nnstream = new PdfImage(bit, PdfImage.ImageFilter.Flate) { CenterImage = false, BackgroundColor = Color.White, KeepAspectRatio = false }.ConvertRawImage(imagestream, file, 5, 5);
				String beginstr = imagestream.Number.ToString()
					+ " 0 obj\n" + nnstream.Dictionary.ToString()
					+ "\nstream\n";
				output.Write(PdfHelpers.ConvertToBytes(beginstr), 0, beginstr.Length);
				output.Write(nnstream.Data, 0, nnstream.Data.Length);
				output.Write(PdfHelpers.ConvertToBytes(endstr), 0, endstr.Length);
				p++;
			}
			else if (file.Source.Position <= currentxref.Offset)
			{
				while (file.Source.Position != currentxref.Offset)
				{
					m = (int)(currentxref.Offset - file.Source.Position);
					if (m > size)
						m = size;
					m = file.Source.Read(b2, 0, m);
					if (m <= 0)
						throw new EndOfStreamException();
					output.Write(b2, 0, m);
				}
				// An xref stream: its entries are rebuilt as binary rows with shifted offsets and
				// written with an edited dictionary.
				if (currentxref.Type == XrefEntry.EntryType.Stream)
				{
					// Holds the whole object text through "endobj"; the edits below splice new
					// values into this copy.
					doc = new MemoryStream();
					while (!PdfHelpers.EndsWith(ref doc, "endobj"))
					{
						doc.WriteByte(ReadSourceByte());
					}
					// For example, "[1 2 1]" loses its brackets to become "1 2 1", and repeated
					// spaces are collapsed so Split yields the three widths.
					String w = currentxref.Dictionary["/W"];
					w = w.Substring(1, (w.Length - 2)).Trim();
					while (w.IndexOf("  ") > -1)
					{
						w = w.Replace("  ", " ");
					}
					uint[] array1 = new uint[3];
					array1[0] = (uint)PdfHelpers.GetIntegerValue(w.Split(' ')[0]);
					array1[1] = (uint)PdfHelpers.GetIntegerValue(w.Split(' ')[1]);
					array1[2] = (uint)PdfHelpers.GetIntegerValue(w.Split(' ')[2]);
					// Row width after widening the middle field to at least 4 bytes, so the
					// shifted offsets have room; for "1 2 1" this gives 1 + 4 + 1 = 6.
					uint count = array1[0] + (array1[1] < 4 ? 4 : array1[1]) + array1[2];

					MemoryStream writer = new MemoryStream();
					// Writes one row per parsed field: type, offset or middle value, then
					// generation, each big-endian in its width.
					foreach (XrefField x in currentxref.Fields)
					{
						byte[] thebyte = new byte[(int)array1[0]];
						byte[] another_byte = new byte[(int)(array1[1] < 4 ? 4 : array1[1])];
						byte[] thirdfield = new byte[(int)array1[2]];
						// The type byte is set at index 0 and then reversed into the last, lowest
						// byte. A type width of 0 would throw here.
						thebyte[0] = x.TypeByte;
						Array.Reverse(thebyte);
						uint val = (uint)x.Generation;
						// Fills the third field low byte first and reverses it into big-endian
						// order; a generation of 258 in 2 bytes becomes 01 02.
						for (int i1 = 0; i1 < thirdfield.Length; i1++)
						{
							thirdfield[i1] = (byte)(val & 0xFF);
							val = val >> 8;
						}
						Array.Reverse(thirdfield);
						val = (uint)x.Offset;
						// Fields of type 'c' keep their middle value unchanged; every other
						// field's offset is shifted.
						if (x.Type != 'c')
						{
							// For example, val 5000 with posList entry {2000, 30} and replaced
							// span {3000, 3500, 12, -186} becomes 5000 + 30 - 186 = 4844.
							long others = 0;
							foreach (long[] move in posList)
								others += ((move[0] < val) ? move[1] : 0);
							long grown = 0;
							foreach (long[] move in newnewposlist)
								grown += ((move[0] < val) ? move[3] : 0);
							val = (uint)(val + others + grown);
							if (val < 0)
								val = (uint)x.Offset;
						}
						// Writes the value low byte first and reverses it: 4844 in 4 bytes becomes
						// 00 00 12 EC.
						for (int i1 = 0; i1 < another_byte.Length; i1++)
						{
							another_byte[i1] = (byte)(val & 0xFF);
							val = val >> 8;
						}
						Array.Reverse(another_byte);
						writer.Write(thebyte, 0, thebyte.Length);
						writer.Write(another_byte, 0, another_byte.Length);
						writer.Write(thirdfield, 0, thirdfield.Length);
					}

					String filter = file.GetFilter(currentxref.Dictionary);
					int columns = -1;
					if (currentxref.Dictionary.DecodeParms != null)
					{
						// Only the first DecodeParms entry's Predictor is consulted.
						columns = currentxref.Dictionary.DecodeParms[0].Predictor;
					}
					// Predictor values of 10 and up re-encode each row with the Up filter, with
					// count as the row width.
					if (columns >= 10)
					{
						writer = RewriteRefStm.UndoPredictor(writer.ToArray(), count);
					}

					// Flate streams are recompressed with DeflateWriter; other filter names leave
					// the rows uncompressed.
					if (filter == "/FlateDecode")
					{
						MemoryStream nw = new MemoryStream();
						DeflateWriter outp = new DeflateWriter(nw, 5);
						outp.Write(writer.ToArray(), 0, (int)writer.Length);
						outp.Finish();
						writer = nw;
					}

					// dif collects the section's length changes; at the end a positive dif adds
					// that many padding spaces and a negative dif removes spaces.
					int dif = 0;
					MemoryStream bias;

					//length
					String lengt = currentxref.Dictionary["/Length"];
					// Adds the change in /Length digit count and then the change in data size; for
					// example, /Length "120" and 96 new bytes add 1 and 24.
					dif += ((lengt.Length) - (writer.Length.ToString().Length));
					dif += PdfHelpers.GetIntegerValue(lengt) - (int)writer.Length;
					// /Prev names an earlier section, which moves by the same shift rule as any
					// offset.
					if (currentxref.Dictionary["/Prev"] != null)
					{
						String preve = currentxref.Dictionary["/Prev"];
						//prev
						long xprevno = PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Prev"]);
						long nxprevno = 0;
						foreach (long[] prevj in posList)
						{
							nxprevno += ((prevj[0] < xprevno) ? prevj[1] : 0);
						}
						long grown = 0;
						foreach (long[] prevj in newnewposlist)
						{
							grown += ((prevj[0] < xprevno) ? prevj[3] : 0);
						}
						// The same rule again: the old value plus the posList shifts and the
						// replaced span growth that lie before it.
						xprevno += nxprevno + grown;
						dif += ((preve.Length) - (xprevno.ToString().Length));
						// A negative result keeps the original value and undoes its digit-count
						// adjustment.
						if (xprevno < 0)
						{
							dif -= ((preve.Length) - (xprevno.ToString().Length));
							xprevno = PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Prev"]);
						}

						// Splices in the new number: 5 skips "/Prev", the scan finds the first
						// digit, doc keeps the text before it and bias the text after.
						int temp = PdfHelpers.IndexOf(ref doc, "/Prev") + 5;
						doc.Seek(temp, SeekOrigin.Begin);
						while ("1234567890".IndexOf(Convert.ToChar((byte)doc.ReadByte())) < 0)
							;
						doc.Seek(-1, SeekOrigin.Current);
						bias = PdfHelpers.SubArray(doc, (int)doc.Position);
						doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
						bias.Seek(0, SeekOrigin.Begin);
						// Skips the old digits in bias, so they are dropped when bias is appended
						// after the new number.
						while ("1234567890".IndexOf(Convert.ToChar((byte)bias.ReadByte())) > -1)
							;
						bias.Seek(-1, SeekOrigin.Current);
						doc.Seek(0, SeekOrigin.End);
						// "/Prev 4500 /Size" becomes "/Prev 4344 /Size" with the example shifts
						// above.
						foreach (Char atom in xprevno.ToString())
						{
							doc.WriteByte(Convert.ToByte(atom));
						}
						while (bias.Position < bias.Length)
						{
							doc.WriteByte((byte)bias.ReadByte());
						}
						bias.Close();
					}

					//index
					String ids = currentxref.Dictionary["/W"];
					// When the old middle /W width is below 4, the dictionary text must say 4 to
					// match the widened rows written above.
					if (PdfHelpers.GetIntegerValue(ids.Substring(1, (ids.Length - 2)).Split(' ')[1]) < 4)
					{
						// Accepts both "/W [" and "/W[" spellings.
						int start = PdfHelpers.IndexOf(ref doc, "/W ");
						if (start == -1)
							start = PdfHelpers.IndexOf(ref doc, "/W[");
						doc.Seek(start, SeekOrigin.Begin);
						// Leaves doc positioned just after '[', so the split keeps the bracket in
						// doc.
						while (Convert.ToChar((byte)doc.ReadByte()) != '[')
							;
						bias = PdfHelpers.SubArray(doc, (int)doc.Position);
						doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
						bias.Seek(0, SeekOrigin.Begin);
						String retMe = "";
						// Collects the array text up to ']', then backs bias up onto ']' so it is
						// written again.
						char c = Convert.ToChar((byte)bias.ReadByte());
						while (c != ']')
						{
							retMe += c.ToString();
							c = Convert.ToChar((byte)bias.ReadByte());
						}
						bias.Seek(-1, SeekOrigin.Current);
						String num1 = "";
						// Walks leading non-digits, the first width, and the separator. For "1 2
						// 1", num1 becomes "1 " and retMe becomes "2 1".
						while ("1234567890".IndexOf(retMe[0]) < 0)
						{
							num1 += retMe[0];
							retMe = retMe.Substring(1);
						}
						while ("1234567890".IndexOf(retMe[0]) > -1)
						{
							num1 += retMe[0];
							retMe = retMe.Substring(1);
						}
						while ("1234567890".IndexOf(retMe[0]) < 0)
						{
							num1 += retMe[0];
							retMe = retMe.Substring(1);
						}
						// Drops exactly one character, which is enough because a width below 4 is
						// one digit. "1 2 1" becomes "1 4 1".
						num1 = num1 + "4" + retMe.Substring(1);
						retMe = num1;
						doc.Seek(0, SeekOrigin.End);
						doc.Write(PdfHelpers.ConvertToBytes(retMe), 0, retMe.Length);
						while (bias.Position < bias.Length)
						{
							doc.WriteByte((byte)bias.ReadByte());
						}
						bias.Close();
						// With a predictor, /Columns must equal the new row width, so it is set to
						// the sum of the widths.
						if (PdfHelpers.IndexOf(ref doc, "/DecodeParms") != -1 && PdfHelpers.IndexOf(ref doc, "/Predictor") != -1)
						{
							// "1 4 1" sums to 6.
							String[] parts = retMe.Split(' ');
							int sum = 0;
							foreach (String wegot in parts)
							{
								if (wegot != null && wegot != "")
								{
									sum += PdfHelpers.GetIntegerValue(wegot);
								}
							}
							// 0xC is the length of "/DecodeParms" and 8 the length of "/Columns",
							// so the digit scan starts right after the key names.
							int sh = PdfHelpers.IndexOf(ref doc, "/DecodeParms") + 0xC;
							sh = PdfHelpers.IndexOf(ref doc, "/Columns", sh) + 8;
							doc.Seek(sh, SeekOrigin.Begin);
							while ("1234567890".IndexOf(Convert.ToChar((byte)doc.ReadByte())) < 0)
								;
							doc.Seek(-1, SeekOrigin.Current);
							bias = PdfHelpers.SubArray(doc, (int)doc.Position);
							doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
							bias.Seek(0, SeekOrigin.Begin);
							// Each old Columns digit lowers dif, and the new digit count is added
							// back just below.
							while ("1234567890".IndexOf(Convert.ToChar(bias.ReadByte())) > -1)
							{
								dif -= 1;
							}
							bias.Seek(-1, SeekOrigin.Current);
							dif += (sum.ToString().Length);
							doc.Seek(0, SeekOrigin.End);
							doc.Write(PdfHelpers.ConvertToBytes(sum.ToString()), 0, sum.ToString().Length);
							while (bias.Position < bias.Length)
							{
								doc.WriteByte((byte)bias.ReadByte());
							}
							bias.Close();
						}

					}

					//length mapper
					int lenpos = PdfHelpers.IndexOf(ref doc, "/Length") + 7;
					// The position starts 7 bytes after "/Length", that word's length, and the
					// scan moves on to its first digit.
					doc.Seek(lenpos, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar(doc.ReadByte())) < 0)
						;
					doc.Seek(-1, SeekOrigin.Current);
					bias = PdfHelpers.SubArray(doc, (int)doc.Position);
					doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);

					int k1 = 0;
					bias.Seek(0, SeekOrigin.Begin);
					// A direct integer /Length counts its digits as k1. If parsing throws, as for
					// an indirect "N 0 R", the catch counts text up to and including 'R', so the
					// reference text is replaced by the direct number.
					try
					{
						int f = PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Length"]);
						k1 = f.ToString().Length;
						while ("1234567890".IndexOf(Convert.ToChar((byte)bias.ReadByte())) > -1)
							;
						bias.Seek(-1, SeekOrigin.Current);
					}
					catch
					{
						while (Convert.ToChar((byte)bias.ReadByte()) != 'R')
						{
							k1++;
						}
						k1++;
					}

					// The old value text leaves and the new length's digits come in, both in dif.
					dif -= k1;
					dif += (writer.Length.ToString().Length);
					doc.Seek(0, SeekOrigin.End);
					foreach (Char atom in writer.Length.ToString())
					{
						doc.WriteByte(Convert.ToByte(atom));
					}
					while (bias.Position < bias.Length)
					{
						doc.WriteByte((byte)bias.ReadByte());
					}
					bias.Close();
					doc.Seek(0, SeekOrigin.Begin);
					// Copies the dictionary through the "stream" keyword; Matches checks the bytes
					// just read, so copying stops right after the keyword.
					while (Matches(ref doc, "stream") == false)
					{
						output.WriteByte((byte)doc.ReadByte());
					}
					// Copies an optional CR and an optional LF after the keyword, keeping the
					// original line ending before the data.
					if (doc.ReadByte() == 13)
					{
						output.WriteByte((byte)13);
					}
					else
					{
						doc.Seek(-1, SeekOrigin.Current);
					}
					if (doc.ReadByte() == 10)
					{
						output.WriteByte((byte)10);
					}
					else
					{
						doc.Seek(-1, SeekOrigin.Current);
					}
					// New data goes where the old data was.
					output.Write(writer.ToArray(), 0, (int)writer.Length);
					writer.Close();
					// Skips the old data in doc by its original /Length, leaving "endstream" and
					// "endobj" to copy.
					doc.Seek(PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Length"]), SeekOrigin.Current);

					while (doc.Position != doc.Length)
					{
						output.WriteByte((byte)doc.ReadByte());
					}
					doc.Close();
					doc = new MemoryStream();
					// Looks ahead in the source until "xref", "obj" or end of file. "startxref"
					// also ends in "xref", so it is tested next.
					while (PdfHelpers.EndsWith(ref doc, "xref") == false && PdfHelpers.EndsWith(ref doc, "obj") == false && file.Source.Position != file.Source.Length)
					{
						doc.WriteByte((byte)file.Source.ReadByte());
					}
					// The section is followed by startxref: the text through "%%EOF" is read, and
					// its number is shifted and written here.
					if (PdfHelpers.EndsWith(ref doc, "startxref"))
					{
						while (!PdfHelpers.EndsWith(ref doc, "%%EOF"))
						{
							doc.WriteByte(ReadSourceByte());
						}
						doc.Seek(0, SeekOrigin.Begin);
						// 9 skips "startxref"; the number is split out as with /Prev.
						int j2 = PdfHelpers.IndexOf(ref doc, "startxref") + 9;
						doc.Seek(j2, SeekOrigin.Begin);
						while ("1234567890".IndexOf(Convert.ToChar((byte)doc.ReadByte())) < 0)
							;
						doc.Seek(-1, SeekOrigin.Current);
						bias = PdfHelpers.SubArray(doc, (int)doc.Position);
						doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
						bias.Seek(0, SeekOrigin.Begin);
						// The do loop reads one byte past the digits, so the last character is cut
						// off before parsing.
						String mm = "";
						char c;
						do
						{
							c = Convert.ToChar((byte)bias.ReadByte());
							mm += c.ToString();
						}
						while ("1234567890".IndexOf(c) > -1) ;
						bias.Seek(-1, SeekOrigin.Current);
						mm = mm.Substring(0, mm.Length - 1);
						long startxrefn = PdfHelpers.GetIntegerValue(mm);
						long offt = 0;
						foreach (long[] mo in posList)
						{
							offt += ((mo[0] < startxrefn) ? mo[1] : 0);
						}
						long grown = 0;
						foreach (long[] mo in newnewposlist)
						{
							grown += ((mo[0] < startxrefn) ? mo[3] : 0);
						}
						// dif tracks the change in the startxref number's digit count.
						dif -= startxrefn.ToString().Length;
						startxrefn += offt + grown;
						dif += startxrefn.ToString().Length;
						// A negative result keeps the original number and corrects dif again.
						if (startxrefn < 0)
						{
							dif -= startxrefn.ToString().Length;
							startxrefn = PdfHelpers.GetIntegerValue(mm);
							dif += (startxrefn.ToString().Length);
						}
						doc.Seek(0, SeekOrigin.End);
						foreach (Char atom in startxrefn.ToString())
						{
							doc.WriteByte(Convert.ToByte(atom));
						}
						while (bias.Position != bias.Length)
						{
							doc.WriteByte((byte)bias.ReadByte());
						}
						//reset for reading
						doc.Seek(0, SeekOrigin.Begin);
						while (doc.Position < doc.Length)
						{
							output.WriteByte((byte)doc.ReadByte());
						}
						doc.Close();
					}
					else
					{
						// Not the end of the file, so the looked-ahead bytes are pushed back for
						// the merge loop to copy.
						file.Source.Seek(-1 * doc.Length, SeekOrigin.Current);
					}
					// Padding is CRLF plus posList[q][1] - 2 spaces, grown by a positive dif or
					// cut by a negative one. For example, 10 and dif 3 give 13 bytes, and dif -3
					// gives 7.
					long getemall = posList[q][1] - 2;
					String complete = "\r\n";
					while (getemall > 0)
					{
						complete += " ";
						getemall--;
					}
					while (dif > 0)
					{
						complete += " ";
						dif--;
					}
					if (dif < 0)
					{
						complete = complete.Substring(0, complete.Length + dif);
					}
					// No padding is written after the section that ends the file.
					if (file.Source.Position != file.Source.Length)
					{
						output.Write(PdfHelpers.ConvertToBytes(complete), 0, complete.Length);
					}
				}
				else if (currentxref.Type == XrefEntry.EntryType.Table)
				{
					// A classic table: lines are rewritten one at a time until the line containing
					// "trailer".
					MemoryStream rewriter = CRLFRead();
					while (!PdfHelpers.Contains(ref rewriter, "trailer"))
					{
						String lines = "";
						foreach (byte b1 in rewriter.ToArray())
						{
							lines += Convert.ToChar(b1).ToString();
						}
						// For example, "0000005000 00000 n\r\n" splits into three tokens; the
						// third keeps the line ending.
						String[] templines = lines.Split(' ');
						if (templines.Length >= 3)
						{
							// Only lines whose third token holds 'n' or 'f' are entries.
							// Subsection headers such as "0 12" have two tokens and pass through
							// unchanged.
							if (PdfHelpers.ContainsChar(templines[2], 'n') || PdfHelpers.ContainsChar(templines[2], 'f'))
							{
								// The original width is kept so each entry line keeps its length.
								int count = templines[0].Length;
								long val5 = PdfHelpers.GetIntegerValue(templines[0]);
								long others = 0;
								foreach (long[] valcomp in posList)
								{
									others += ((valcomp[0] < val5) ? valcomp[1] : 0);
								}
								long grown = 0;
								foreach (long[] valcomp in newnewposlist)
								{
									grown += ((valcomp[0] < val5) ? valcomp[3] : 0);
								}
								val5 += others + grown;
								if (val5 < 0)
									val5 = PdfHelpers.GetIntegerValue(templines[0]);
								templines[0] = val5.ToString();
								// The shifted value is zero-padded back to width, so 4844 becomes
								// "0000004844".
								while (templines[0].Length < count)
								{
									templines[0] = "0" + templines[0];
								}
								lines = templines[0] + " " + templines[1] + " " + templines[2];
							}
						}
						// Tokens after the third are rejoined with single spaces.
						for (int r = 3; r < templines.Length; r++)
						{
							lines += " " + templines[r];
						}
						output.Write(PdfHelpers.ConvertToBytes(lines), 0, lines.Length);
						rewriter = CRLFRead();
					}
					// rewriter already holds the trailer line; reading continues to the next
					// "xref" keyword.
					while (!PdfHelpers.EndsWith(ref rewriter, "xref"))
					{
						rewriter.WriteByte(ReadSourceByte());
					}

					// If this is another section's "xref" and not "startxref", the 4 bytes are
					// handed back to the source and cut from rewriter.
					if (!PdfHelpers.EndsWith(ref rewriter, "startxref"))
					{
						file.Source.Seek(-4, SeekOrigin.Current);
						rewriter = PdfHelpers.SubArray(rewriter, 0, (int)rewriter.Length - 4);
					}
					// diffshd counts old digits minus new digits and becomes padding spaces inside
					// the trailer dictionary.
					int diffshd = 0;
					MemoryStream bias;
					if (currentxref.Dictionary["/Prev"] != null)
					{
						long xprevno = PdfHelpers.
							GetIntegerValue(currentxref.Dictionary["/Prev"]);
						long nxprevno = 0;
						foreach (long[] prevj in posList)
						{
							nxprevno += ((prevj[0] < xprevno) ? prevj[1] : 0);
						}
						long grown = 0;
						foreach (long[] prevj in newnewposlist)
						{
							grown += ((prevj[0] < xprevno) ? prevj[3] : 0);
						}
						// Adds the old digit count before the shift and subtracts the new count
						// after it.
						diffshd += (xprevno.ToString().Length);
						xprevno += nxprevno + grown;
						diffshd -= (xprevno.ToString().Length);
						if (xprevno < 0)
						{
							diffshd += (xprevno.ToString().Length);
							xprevno = PdfHelpers.
								GetIntegerValue(currentxref.Dictionary["/Prev"]);
							diffshd -= (xprevno.ToString().Length);
						}
						// Splices in the new /Prev number in the same way as in the stream branch.
						int temp = PdfHelpers.IndexOf(ref rewriter, "/Prev") + 5;
						rewriter.Seek(temp, SeekOrigin.Begin);
						while ("1234567890".IndexOf(Convert.ToChar(
							(byte)rewriter.ReadByte())) < 0)
							;
						rewriter.Seek(-1, SeekOrigin.Current);
						bias = PdfHelpers.SubArray(rewriter, (int)rewriter.Position);
						rewriter = PdfHelpers.SubArray(rewriter, 0, (int)rewriter.Position);
						bias.Seek(0, SeekOrigin.Begin);
						while ("1234567890".IndexOf(
							Convert.ToChar((byte)bias.ReadByte())) > -1)
							;
						bias.Seek(-1, SeekOrigin.Current);
						rewriter.Seek(0, SeekOrigin.End);
						foreach (Char atom in xprevno.ToString())
						{
							rewriter.WriteByte(Convert.ToByte(atom));
						}
						while (bias.Position != bias.Length)
						{
							rewriter.WriteByte((byte)bias.ReadByte());
						}
						bias.Close();
					}
					//and now for the hybrid section xref stm
					if (currentxref.Dictionary["/XRefStm"] != null)
					{
						// A hybrid trailer's /XRefStm pointer is shifted by the same rule and
						// spliced in after "/XRefStm", which is 8 characters.
						long xprevno = PdfHelpers
						.GetIntegerValue(currentxref.Dictionary["/XRefStm"]);
						long nxprevno = 0;
						foreach (long[] prevj in posList)
						{
							nxprevno += ((prevj[0] < xprevno) ? prevj[1] : 0);
						}
						diffshd += (xprevno.ToString().Length);
						if (xprevno < 0)
						{
							diffshd += (xprevno.ToString().Length);
							xprevno = PdfHelpers
								.GetIntegerValue(currentxref.Dictionary["/XRefStm"]);
							diffshd -= (xprevno.ToString().Length);
						}
						long grown = 0;
						foreach (long[] prevj in newnewposlist)
						{
							grown += ((prevj[0] < xprevno) ? prevj[3] : 0);
						}
						xprevno += nxprevno + grown;
						diffshd -= (xprevno.ToString().Length);
						int temp = PdfHelpers.IndexOf(ref rewriter, "/XRefStm") + 8;
						rewriter.Seek(temp, SeekOrigin.Begin);
						while ("1234567890".IndexOf(Convert.ToChar((
							byte)rewriter.ReadByte())) < 0)
							;
						rewriter.Seek(-1, SeekOrigin.Current);
						bias = PdfHelpers.SubArray(rewriter, (int)rewriter.Position);
						rewriter = PdfHelpers.SubArray(rewriter, 0, (int)rewriter.Position);
						bias.Seek(0, SeekOrigin.Begin);
						while ("1234567890".IndexOf(Convert.ToChar(
							(byte)bias.ReadByte())) > -1)
							;
						bias.Seek(-1, SeekOrigin.Current);
						rewriter.Seek(0, SeekOrigin.End);
						foreach (Char atom in xprevno.ToString())
						{
							rewriter.WriteByte(Convert.ToByte(atom));
						}
						while (bias.Position != bias.Length)
						{
							rewriter.WriteByte((byte)bias.ReadByte());
						}
						bias.Close();
					}

					// Splits at the last ">>": saver gets the dictionary body, so padding goes
					// before the close, where PDF allows whitespace.
					int s = PdfHelpers.LastIndexOf(ref rewriter, ">>");
					MemoryStream saver = PdfHelpers.SubArray(rewriter, 0, s);
					rewriter = PdfHelpers.SubArray(rewriter, s);
					// The trailer chunk ends with startxref, so the number following it in the
					// source is replaced.
					if (PdfHelpers.EndsWith(ref rewriter, "startxref"))
					{
						long startxrefn = PdfHelpers.
							GetIntegerValue(currentxref.StartXref);
						long offt = 0;
						foreach (long[] mo in posList)
						{
							offt += ((mo[0] < startxrefn) ? mo[1] : 0);
						}
						diffshd += (startxrefn.ToString().Length);
						long grown = 0;
						foreach (long[] mo in newnewposlist)
						{
							grown += ((mo[0] < startxrefn) ? mo[3] : 0);
						}
						startxrefn += offt + grown;
						diffshd -= (startxrefn.ToString().Length);
						if (startxrefn < 0)
						{
							diffshd += (startxrefn.ToString().Length);
							startxrefn = PdfHelpers.
								GetIntegerValue(currentxref.StartXref);
							diffshd -= (startxrefn.ToString().Length);
						}
						// Copies the whitespace after "startxref" from the source, skips the old
						// digits, steps back onto the next byte, and appends the new number.
						char c = ' ';
						while ("1234567890".IndexOf(c) < 0)
						{
							c = Convert.ToChar(file.Source.ReadByte());
							if ("1234567890".IndexOf(c) < 0)
							{
								rewriter.WriteByte(Convert.ToByte(c));
							}
						}
						while ("1234567890".IndexOf(c) > -1)
						{
							c = Convert.ToChar(file.Source.ReadByte());
						}
						file.Source.Seek(-1, SeekOrigin.Current);
						rewriter.Write(PdfHelpers.ConvertToBytes(startxrefn.ToString()), 0, startxrefn.ToString().Length);
					}
					// The spaces are added to saver before ">>", keeping the section's total
					// length as the shifts assumed.
					diffshd += 10;
					while (diffshd > 0)
					{
						saver.WriteByte(Convert.ToByte(' '));
						diffshd--;
					}
					//reset for reading
					saver.Seek(0, SeekOrigin.Begin);
					// Writes the padded dictionary body, then the ">>" tail with any startxref
					// text.
					while (saver.Position < saver.Length)
					{
						output.WriteByte((byte)saver.ReadByte());
					}
					rewriter.Seek(0, SeekOrigin.Begin);
					while (rewriter.Position < rewriter.Length)
					{
						output.WriteByte((byte)rewriter.ReadByte());
					}
					saver.Close();
					rewriter.Close();
				}
				// q moves on only after its section is written.
				q++;
			}
			else if (file.Source.Position <= imagebegin)
			{
				// Both the section and the earlier image were passed, so a pending replaced span
				// that still lies ahead is written.
				while (file.Source.Position != imagebegin)
				{
					m = (int)(imagebegin - file.Source.Position);
					if (m > size)
						m = size;
					m = file.Source.Read(b2, 0, m);
					if (m <= 0)
						throw new EndOfStreamException();
					output.Write(b2, 0, m);
				}
				file.Source.Position = imageend;
				PdfStream imagestream = newposdict[imagepos[2]];
				PdfStream nnstream = new PdfImage(bit, PdfImage.ImageFilter.Flate) { CenterImage = false, BackgroundColor = Color.White, KeepAspectRatio = false }.ConvertRawImage(imagestream, file, 5, 5);
				String beginstr = imagestream.Number.ToString()
					+ " 0 obj\n" + nnstream.Dictionary.ToString()
					+ "\nstream\n";
				output.Write(PdfHelpers.ConvertToBytes(beginstr), 0, beginstr.Length);
				output.Write(nnstream.Data, 0, nnstream.Data.Length);
				output.Write(PdfHelpers.ConvertToBytes(endstr), 0, endstr.Length);
				p++;
			}
		}
		// Copies whatever follows the last edit in chunks of at most 8192 bytes.
		while (file.Source.Position < file.Source.Length)
		{
			m = (int)file.Source.Length - (int)file.Source.Position;
			if (m > size)
				m = size;
			file.Source.Read(b2, 0, m);
			output.Write(b2, 0, m);
		}
	}

	/// <summary>
	/// Replaces the single stream at xref.Offset with nnstream and copies the file with offsets
	/// corrected. Offsets past the object also move by diff, the new length minus the old span.
	/// </summary>
	public void RewriteSingleObject(PdfStream xref, PdfStream nnstream)
	{
		int number = xref.Number;
		long filepos = xref.Offset;
		String beginstr = number.ToString()
			+ " 0 obj\n" + nnstream.Dictionary.ToString()
			+ "\nstream\n";
		String endstr = "\nendstream\nendobj";
		// New object length, with the same header and trailer text as the write.
		int slen = beginstr.Length + nnstream.Data.Length + endstr.Length;
		// Old data length, so the scan can jump over the binary data.
		int streamlen = file.GetStreamLength(xref.Dictionary);
		file.Source.Seek(filepos, SeekOrigin.Begin);
		while (Convert.ToChar(file.Source.ReadByte()) != '<')
			;
		file.Source.Seek(-1, SeekOrigin.Current);
		file.ReadDictionary();
		MemoryStream doc = new MemoryStream();
		while (!PdfHelpers.EndsWith(ref doc, "stream"))
		{
			doc.WriteByte(ReadSourceByte());
		}
		// Ends the keyword line at LF, at CR LF, or at a lone CR. After a lone CR, the extra byte
		// read is handed back with a one-byte seek.
		while (!PdfHelpers.EndsWith(ref doc, "\n"))
		{
			if (PdfHelpers.EndsWith(ref doc, "\r"))
			{
				doc.WriteByte(ReadSourceByte());
				if (PdfHelpers.EndsWith(ref doc, "\n"))
				{
					break;
				}
				file.Source.Seek(-1, SeekOrigin.Current);
				break;
			}
			doc.WriteByte(ReadSourceByte());
		}
		// Skips the old data so the "endobj" search starts after it.
		file.Source.Seek(streamlen, SeekOrigin.Current);
		doc = new MemoryStream();
		while (!PdfHelpers.EndsWith(ref doc, "endobj"))
		{
			doc.WriteByte(ReadSourceByte());
		}
		int endobjend = (int)file.Source.Position;
		// For example, slen 314 and an old span from 1000 to 1500 give diff -186.
		int diff = (int)(slen - (endobjend - filepos));
		doc.Close();
		// Without offset repair, the object is spliced between the unchanged bytes.
		if (file.IsNewXref)
		{
			file.Source.Seek(0, SeekOrigin.Begin);
			while (file.Source.Position != filepos)
			{
				output.WriteByte((byte)file.Source.ReadByte());
			}
			file.Source.Seek(endobjend, SeekOrigin.Begin);
			output.Write(PdfHelpers.ConvertToBytes(beginstr), 0, beginstr.Length);
			output.Write(nnstream.Data, 0, nnstream.Data.Length);
			output.Write(PdfHelpers.ConvertToBytes(endstr), 0, endstr.Length);
			while (file.Source.Position != file.Source.Length)
			{
				output.WriteByte((byte)file.Source.ReadByte());
			}
			return;
		}
		List<XrefEntry> newposlist = new List<XrefEntry>();
		foreach (XrefEntry pr in file.Xrefs)
		{
			int i2 = 0;
			for (int j2 = 0; j2 < newposlist.Count; j2++)
			{
				if (pr.Offset <= newposlist[j2].Offset)
					break;
				i2 = j2 + 1;
			}
			newposlist.Insert(i2, pr);
			if (pr.Dictionary["/XRefStm"] != null)
			{
				int offset = PdfHelpers.GetIntegerValue(pr.Dictionary["/XRefStm"]);
				XrefEntry newCrossRef = new XrefEntry(offset);
				newCrossRef.Type = XrefEntry.EntryType.Stream;
				file.Source.Seek(offset, SeekOrigin.Begin);
				int number2;
				PdfDictionary xen;
				file.ReadObjectHeader(out number2, out xen);
				int newoffSetval = file.GetStreamLength(xen);
				file.Source.Seek(offset, SeekOrigin.Begin);
				byte[] builder = file.ReadChunk(newoffSetval);
				newCrossRef = StreamDecoder.ParseXrefStream(new PdfStream
					(offset, number, xen, builder), file);
				newCrossRef.Dictionary = xen;
				i2 = 0;
				//in order
				for (int j2 = 0; j2 < newposlist.Count; j2++)
				{
					if (newCrossRef.Offset <= newposlist[j2].Offset)
						break;
					i2 = j2 + 1;
				}
				newposlist.Insert(i2, newCrossRef);
			}
		}
		// CreateFromXrefSingle is told the object's position and diff along with the sorted
		// sections.
		posList = XrefBuilder.CreateFromXrefSingle(ref newposlist, filepos, this, diff);
		//reset for reading
		file.Source.Seek(0, SeekOrigin.Begin);
		int size = 8192;
		int m = 0;
		byte[] b2 = new byte[size];
		// Walks the sections in offset order, copying the gaps before each one.
		for (int h = 0; h < newposlist.Count; h++)
		{
			XrefEntry currentxref = newposlist[h];
			// The replacement is written once, the first time a section at or past filepos is
			// reached while the position is still at or before filepos.
			if (filepos <= currentxref.Offset && file.Source.Position <= filepos)
			{
				while (file.Source.Position != filepos)
				{
					m = (int)(filepos - file.Source.Position);
					if (m > size)
						m = size;
					m = file.Source.Read(b2, 0, m);
					if (m <= 0)
						throw new EndOfStreamException();
					output.Write(b2, 0, m);
				}
				file.Source.Position = endobjend;
				output.Write(PdfHelpers.ConvertToBytes(beginstr), 0, beginstr.Length);
				output.Write(nnstream.Data, 0, nnstream.Data.Length);
				output.Write(PdfHelpers.ConvertToBytes(endstr), 0, endstr.Length);
			}
			// Copies up to the section start. After a replacement this starts from endobjend, so
			// the old span is never copied.
			while (file.Source.Position != currentxref.Offset)
			{
				m = (int)(currentxref.Offset - file.Source.Position);
				if (m > size)
					m = size;
				m = file.Source.Read(b2, 0, m);
				if (m <= 0)
					throw new EndOfStreamException();
				output.Write(b2, 0, m);
			}
			if (currentxref.Type == XrefEntry.EntryType.Stream)
			{
				doc = new MemoryStream();
				while (!PdfHelpers.EndsWith(ref doc, "endobj"))
				{
					doc.WriteByte(ReadSourceByte());
				}
				String w = currentxref.Dictionary["/W"];
				w = w.Substring(1, (w.Length - 2)).Trim();
				while (w.IndexOf("  ") > -1)
				{
					w = w.Replace("  ", " ");
				}
				uint[] array1 = new uint[3];
				array1[0] = (uint)PdfHelpers.GetIntegerValue(w.Split(' ')[0]);
				array1[1] = (uint)PdfHelpers.GetIntegerValue(w.Split(' ')[1]);
				// The middle width is raised to 4 in place here, so count and the row buffers
				// agree.
				if (array1[1] < 4)
				{
					array1[1] = 4;
				}
				array1[2] = (uint)PdfHelpers.GetIntegerValue(w.Split(' ')[2]);
				uint count = array1[0] + array1[1] + array1[2];

				MemoryStream writer = new MemoryStream();
				foreach (XrefField x in currentxref.Fields)
				{
					byte[] thebyte = new byte[(int)array1[0]];
					byte[] another_byte = new byte[(int)array1[1]];
					byte[] thirdfield = new byte[(int)array1[2]];
					thebyte[0] = x.TypeByte;
					Array.Reverse(thebyte);
					uint val = (uint)x.Generation;
					for (int i1 = 0; i1 < thirdfield.Length; i1++)
					{
						thirdfield[i1] = (byte)(val & 0xFF);
						val = val >> 8;
					}
					Array.Reverse(thirdfield);
					val = (uint)x.Offset;
					if (x.Type != 'c')
					{
						long others = 0;
						foreach (long[] move in posList)
							others += ((move[0] < val) ? move[1] : 0);
						// Adds the posList shifts, then adds diff only when the original offset
						// lay past the object. For example, filepos 1000, diff -186, others 30 and
						// val 5000 give 4844, while 800 with no earlier shifts stays 800.
						val = (uint)((int)val + others);
						if (val - others > filepos)
						{
							val += (uint)diff;
						}
						if (val < 0)
							val = (uint)x.Offset;
					}
					for (int i1 = 0; i1 < another_byte.Length; i1++)
					{
						another_byte[i1] = (byte)(val & 0xFF);
						val = val >> 8;
					}
					Array.Reverse(another_byte);
					writer.Write(thebyte, 0, thebyte.Length);
					writer.Write(another_byte, 0, another_byte.Length);
					writer.Write(thirdfield, 0, thirdfield.Length);
				}

				String filter = file.GetFilter(currentxref.Dictionary);
				int columns = -1;
				if (currentxref.Dictionary.DecodeParms != null)
				{
					columns = currentxref.Dictionary.DecodeParms[0].Predictor;
				}
				if (columns >= 10)
				{
					writer = RewriteRefStm.UndoPredictor(writer.ToArray(), count);
				}

				if (filter == "/FlateDecode")
				{
					MemoryStream nw = new MemoryStream();
					DeflateWriter outp = new DeflateWriter(nw, 5);
					outp.Write(writer.ToArray(), 0, (int)writer.Length);
					outp.Finish();
					writer = nw;
				}

				int dif = 0;
				MemoryStream bias;

				//length
				String lengt = currentxref.Dictionary["/Length"];
				dif += ((lengt.Length) - (writer.Length.ToString().Length));
				dif += PdfHelpers.GetIntegerValue(lengt) - (int)writer.Length;
				if (currentxref.Dictionary["/Prev"] != null)
				{
					String preve = currentxref.Dictionary["/Prev"];
					//prev
					long xprevno = PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Prev"]);
					long nxprevno = 0;
					foreach (long[] prevj in posList)
					{
						nxprevno += ((prevj[0] < xprevno) ? prevj[1] : 0);
					}
					// /Prev follows the same two-part rule, with diff applied only past filepos.
					xprevno += nxprevno;
					if (xprevno - nxprevno > filepos)
					{
						xprevno += diff;
					}
					dif += ((preve.Length) - (xprevno.ToString().Length));
					if (xprevno < 0)
					{
						dif -= ((preve.Length) - (xprevno.ToString().Length));
						xprevno = PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Prev"]);
					}

					int temp = PdfHelpers.IndexOf(ref doc, "/Prev") + 5;
					doc.Seek(temp, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar((byte)doc.ReadByte())) < 0)
						;
					doc.Seek(-1, SeekOrigin.Current);
					bias = PdfHelpers.SubArray(doc, (int)doc.Position);
					doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
					bias.Seek(0, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar((byte)bias.ReadByte())) > -1)
						;
					bias.Seek(-1, SeekOrigin.Current);
					doc.Seek(0, SeekOrigin.End);
					foreach (Char atom in xprevno.ToString())
					{
						doc.WriteByte(Convert.ToByte(atom));
					}
					while (bias.Position < bias.Length)
					{
						doc.WriteByte((byte)bias.ReadByte());
					}
					bias.Close();
				}

				//index
				String ids = currentxref.Dictionary["/W"];
				// Widens the /W middle entry and fixes /Columns as RewriteObjects does, with dif
				// tracking digit changes.
				if (PdfHelpers.GetIntegerValue(ids.Substring(1, (ids.Length - 2)).Split(' ')[1]) < 4)
				{
					int start = PdfHelpers.IndexOf(ref doc, "/W ");
					if (start == -1)
						start = PdfHelpers.IndexOf(ref doc, "/W[");
					doc.Seek(start, SeekOrigin.Begin);
					while (Convert.ToChar((byte)doc.ReadByte()) != '[')
						;
					bias = PdfHelpers.SubArray(doc, (int)doc.Position);
					doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
					bias.Seek(0, SeekOrigin.Begin);
					String retMe = "";
					char c = Convert.ToChar((byte)bias.ReadByte());
					while (c != ']')
					{
						retMe += c.ToString();
						c = Convert.ToChar((byte)bias.ReadByte());
					}
					bias.Seek(-1, SeekOrigin.Current);
					String num1 = "";
					while ("1234567890".IndexOf(retMe[0]) < 0)
					{
						num1 += retMe[0];
						retMe = retMe.Substring(1);
					}
					while ("1234567890".IndexOf(retMe[0]) > -1)
					{
						num1 += retMe[0];
						retMe = retMe.Substring(1);
					}
					while ("1234567890".IndexOf(retMe[0]) < 0)
					{
						num1 += retMe[0];
						retMe = retMe.Substring(1);
					}
					num1 = num1 + "4" + retMe.Substring(1);
					retMe = num1;
					doc.Seek(0, SeekOrigin.End);
					doc.Write(PdfHelpers.ConvertToBytes(retMe), 0, retMe.Length);
					while (bias.Position < bias.Length)
					{
						doc.WriteByte((byte)bias.ReadByte());
					}
					bias.Close();
					if (PdfHelpers.IndexOf(ref doc, "/DecodeParms") != -1 && PdfHelpers.IndexOf(ref doc, "/Predictor") != -1)
					{
						String[] parts = retMe.Split(' ');
						int sum = 0;
						foreach (String wegot in parts)
						{
							if (wegot != null && wegot != "")
							{
								sum += PdfHelpers.GetIntegerValue(wegot);
							}
						}
						int sh = PdfHelpers.IndexOf(ref doc, "/DecodeParms") + 0xC;
						sh = PdfHelpers.IndexOf(ref doc, "/Columns", sh) + 8;
						doc.Seek(sh, SeekOrigin.Begin);
						while ("1234567890".IndexOf(Convert.ToChar((byte)doc.ReadByte())) < 0)
							;
						doc.Seek(-1, SeekOrigin.Current);
						bias = PdfHelpers.SubArray(doc, (int)doc.Position);
						doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
						bias.Seek(0, SeekOrigin.Begin);
						while ("1234567890".IndexOf(Convert.ToChar(bias.ReadByte())) > -1)
						{
							dif -= 1;
						}
						bias.Seek(-1, SeekOrigin.Current);
						dif += (sum.ToString().Length);
						doc.Seek(0, SeekOrigin.End);
						doc.Write(PdfHelpers.ConvertToBytes(sum.ToString()), 0, sum.ToString().Length);
						while (bias.Position < bias.Length)
						{
							doc.WriteByte((byte)bias.ReadByte());
						}
						bias.Close();
					}

				}

				//length mapper
				int lenpos = PdfHelpers.IndexOf(ref doc, "/Length") + 7;
				// Replaces the /Length value or reference with the new data length, counting the
				// removed text in k1.
				doc.Seek(lenpos, SeekOrigin.Begin);
				while ("1234567890".IndexOf(Convert.ToChar(doc.ReadByte())) < 0)
					;
				doc.Seek(-1, SeekOrigin.Current);
				bias = PdfHelpers.SubArray(doc, (int)doc.Position);
				doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);

				int k1 = 0;
				bias.Seek(0, SeekOrigin.Begin);
				try
				{
					int f = PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Length"]);
					k1 = f.ToString().Length;
					while ("1234567890".IndexOf(Convert.ToChar((byte)bias.ReadByte())) > -1)
						;
					bias.Seek(-1, SeekOrigin.Current);
				}
				catch
				{
					while (Convert.ToChar((byte)bias.ReadByte()) != 'R')
					{
						k1++;
					}
					k1++;
				}

				dif -= k1;
				dif += (writer.Length.ToString().Length);
				doc.Seek(0, SeekOrigin.End);
				foreach (Char atom in writer.Length.ToString())
				{
					doc.WriteByte(Convert.ToByte(atom));
				}
				while (bias.Position < bias.Length)
				{
					doc.WriteByte((byte)bias.ReadByte());
				}
				bias.Close();
				doc.Seek(0, SeekOrigin.Begin);
				while (Matches(ref doc, "stream") == false)
				{
					output.WriteByte((byte)doc.ReadByte());
				}
				if (doc.ReadByte() == 13)
				{
					output.WriteByte((byte)13);
				}
				else
				{
					doc.Seek(-1, SeekOrigin.Current);
				}
				if (doc.ReadByte() == 10)
				{
					output.WriteByte((byte)10);
				}
				else
				{
					doc.Seek(-1, SeekOrigin.Current);
				}
				output.Write(writer.ToArray(), 0, (int)writer.Length);
				writer.Close();
				// Skips the old data in the object copy by its original /Length.
				doc.Seek(PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Length"]), SeekOrigin.Current);

				while (doc.Position != doc.Length)
				{
					output.WriteByte((byte)doc.ReadByte());
				}
				doc.Close();
				doc = new MemoryStream();
				while (PdfHelpers.EndsWith(ref doc, "xref") == false && PdfHelpers.EndsWith(ref doc, "obj") == false && file.Source.Position != file.Source.Length)
				{
					doc.WriteByte((byte)file.Source.ReadByte());
				}
				// Ends the file: the startxref number is shifted by posList and, past filepos, by
				// diff.
				if (PdfHelpers.EndsWith(ref doc, "startxref"))
				{
					while (!PdfHelpers.EndsWith(ref doc, "%%EOF"))
					{
						doc.WriteByte(ReadSourceByte());
					}
					doc.Seek(0, SeekOrigin.Begin);
					int j2 = PdfHelpers.IndexOf(ref doc, "startxref") + 9;
					doc.Seek(j2, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar((byte)doc.ReadByte())) < 0)
						;
					doc.Seek(-1, SeekOrigin.Current);
					bias = PdfHelpers.SubArray(doc, (int)doc.Position);
					doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
					bias.Seek(0, SeekOrigin.Begin);
					String mm = "";
					char c;
					do
					{
						c = Convert.ToChar((byte)bias.ReadByte());
						mm += c.ToString();
					}
					while ("1234567890".IndexOf(c) > -1) ;
					bias.Seek(-1, SeekOrigin.Current);
					mm = mm.Substring(0, mm.Length - 1);
					long startxrefn = PdfHelpers.GetIntegerValue(mm);
					long offt = 0;
					foreach (long[] mo in posList)
					{
						offt += ((mo[0] < startxrefn) ? mo[1] : 0);
					}
					// dif gains the old digit count and loses the new one.
					dif += startxrefn.ToString().Length;
					startxrefn += offt;
					if (startxrefn - offt > filepos)
					{
						startxrefn += diff;
					}
					dif -= startxrefn.ToString().Length;
					if (startxrefn < 0)
					{
						dif -= startxrefn.ToString().Length;
						startxrefn = PdfHelpers.GetIntegerValue(mm);
						dif += (startxrefn.ToString().Length);
					}
					doc.Seek(0, SeekOrigin.End);
					foreach (Char atom in startxrefn.ToString())
					{
						doc.WriteByte(Convert.ToByte(atom));
					}
					while (bias.Position != bias.Length)
					{
						doc.WriteByte((byte)bias.ReadByte());
					}
					//reset for reading
					doc.Seek(0, SeekOrigin.Begin);
					while (doc.Position < doc.Length)
					{
						output.WriteByte((byte)doc.ReadByte());
					}
					doc.Close();
				}
				else
				{
					// Not the last section: looked-ahead bytes are returned to the source.
					file.Source.Seek(-1 * doc.Length, SeekOrigin.Current);
				}
				// Base padding is posList[h][1] - 2 spaces after CRLF.
				long getemall = posList[h][1] - 2;
				String complete = "\r\n";
				while (getemall > 0)
				{
					complete += " ";
					getemall--;
				}
				// Moves dif into the padding until it is no larger than the base spaces; the
				// spaces added below make the same total. For example, base 2 and dif 5 end with 7
				// spaces.
				while (dif > complete.Length - 2)
				{
					complete += " ";
					dif--;
				}
				// A negative dif trims spaces but never cuts into the CRLF. For example, base 3
				// and dif -6 leave just "\r\n".
				if (dif < 0)
				{
					if (complete.Length + dif < 2)
						complete = "\r\n";
					else
						complete = complete.Substring(0, complete.Length + dif);
				}
				while (dif > 0)
				{
					complete += " ";
					dif--;
				}
				if (file.Source.Position != file.Source.Length)
				{
					output.Write(PdfHelpers.ConvertToBytes(complete), 0, complete.Length);
				}
			}
			else if (currentxref.Type == XrefEntry.EntryType.Table)
			{
				// The table is rewritten as in RewriteObjects, but each entry's shift is posList
				// plus diff past filepos.
				MemoryStream rewriter = CRLFRead();
				while (!PdfHelpers.Contains(ref rewriter, "trailer"))
				{
					String lines = "";
					foreach (byte b1 in rewriter.ToArray())
					{
						lines += Convert.ToChar(b1).ToString();
					}
					String[] templines = lines.Split(' ');
					if (templines.Length >= 3)
					{
						if (PdfHelpers.ContainsChar(templines[2], 'n') || PdfHelpers.ContainsChar(templines[2], 'f'))
						{
							int count = templines[0].Length;
							long val5 = PdfHelpers.GetIntegerValue(templines[0]);
							long others = 0;
							foreach (long[] valcomp in posList)
							{
								others += ((valcomp[0] < val5) ? valcomp[1] : 0);
							}
							// Offsets past the replaced object also take diff; earlier ones take
							// only the posList shifts.
							val5 += others;
							if (val5 - others > filepos)
							{
								val5 += diff;
							}
							if (val5 < 0)
								val5 = PdfHelpers.GetIntegerValue(templines[0]);
							templines[0] = val5.ToString();
							while (templines[0].Length < count)
							{
								templines[0] = "0" + templines[0];
							}
							lines = templines[0] + " " + templines[1] + " " + templines[2];
						}
					}
					for (int r = 3; r < templines.Length; r++)
					{
						lines += " " + templines[r];
					}
					output.Write(PdfHelpers.ConvertToBytes(lines), 0, lines.Length);
					rewriter = CRLFRead();
				}
				while (!PdfHelpers.EndsWith(ref rewriter, "xref"))
				{
					rewriter.WriteByte(ReadSourceByte());
				}

				// A plain "xref" belongs to the next section and is handed back; "startxref" stays
				// in this trailer chunk.
				if (!PdfHelpers.EndsWith(ref rewriter, "startxref"))
				{
					file.Source.Seek(-4, SeekOrigin.Current);
					rewriter = PdfHelpers.SubArray(rewriter, 0, (int)rewriter.Length - 4);
				}
				int diffshd = 0;
				MemoryStream bias;
				if (currentxref.Dictionary["/Prev"] != null)
				{
					long xprevno = PdfHelpers.
						GetIntegerValue(currentxref.Dictionary["/Prev"]);
					long nxprevno = 0;
					foreach (long[] prevj in posList)
					{
						nxprevno += ((prevj[0] < xprevno) ? prevj[1] : 0);
					}
					// /Prev digit change is counted into diffshd around the shift.
					diffshd += (xprevno.ToString().Length);
					xprevno += nxprevno;
					if (xprevno - nxprevno > filepos)
					{
						xprevno += diff;
					}
					diffshd -= (xprevno.ToString().Length);
					if (xprevno < 0)
					{
						diffshd += (xprevno.ToString().Length);
						xprevno = PdfHelpers.
							GetIntegerValue(currentxref.Dictionary["/Prev"]);
						diffshd -= (xprevno.ToString().Length);
					}
					int temp = PdfHelpers.IndexOf(ref rewriter, "/Prev") + 5;
					rewriter.Seek(temp, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar(
						(byte)rewriter.ReadByte())) < 0)
						;
					rewriter.Seek(-1, SeekOrigin.Current);
					bias = PdfHelpers.SubArray(rewriter, (int)rewriter.Position);
					rewriter = PdfHelpers.SubArray(rewriter, 0, (int)rewriter.Position);
					bias.Seek(0, SeekOrigin.Begin);
					while ("1234567890".IndexOf(
						Convert.ToChar((byte)bias.ReadByte())) > -1)
						;
					bias.Seek(-1, SeekOrigin.Current);
					rewriter.Seek(0, SeekOrigin.End);
					foreach (Char atom in xprevno.ToString())
					{
						rewriter.WriteByte(Convert.ToByte(atom));
					}
					while (bias.Position != bias.Length)
					{
						rewriter.WriteByte((byte)bias.ReadByte());
					}
					bias.Close();
				}
				//and now for the hybrid section xref stm
				if (currentxref.Dictionary["/XRefStm"] != null)
				{
					long xprevno = PdfHelpers
					.GetIntegerValue(currentxref.Dictionary["/XRefStm"]);
					long nxprevno = 0;
					foreach (long[] prevj in posList)
					{
						nxprevno += ((prevj[0] < xprevno) ? prevj[1] : 0);
					}
					diffshd += (xprevno.ToString().Length);
					if (xprevno < 0)
					{
						diffshd += (xprevno.ToString().Length);
						xprevno = PdfHelpers
							.GetIntegerValue(currentxref.Dictionary["/XRefStm"]);
						diffshd -= (xprevno.ToString().Length);
					}
					// /XRefStm takes diff only when its original value lay past filepos.
					xprevno += nxprevno;
					if (xprevno - nxprevno > filepos)
					{
						xprevno += diff;
					}
					diffshd -= (xprevno.ToString().Length);
					int temp = PdfHelpers.IndexOf(ref rewriter, "/XRefStm") + 8;
					rewriter.Seek(temp, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar((
						byte)rewriter.ReadByte())) < 0)
						;
					rewriter.Seek(-1, SeekOrigin.Current);
					bias = PdfHelpers.SubArray(rewriter, (int)rewriter.Position);
					rewriter = PdfHelpers.SubArray(rewriter, 0, (int)rewriter.Position);
					bias.Seek(0, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar(
						(byte)bias.ReadByte())) > -1)
						;
					bias.Seek(-1, SeekOrigin.Current);
					rewriter.Seek(0, SeekOrigin.End);
					foreach (Char atom in xprevno.ToString())
					{
						rewriter.WriteByte(Convert.ToByte(atom));
					}
					while (bias.Position != bias.Length)
					{
						rewriter.WriteByte((byte)bias.ReadByte());
					}
					bias.Close();
				}

				// The dictionary body and the ">>" tail are split so padding can go before the
				// close.
				int s = PdfHelpers.LastIndexOf(ref rewriter, ">>");
				MemoryStream saver = PdfHelpers.SubArray(rewriter, 0, s);
				rewriter = PdfHelpers.SubArray(rewriter, s);
				if (PdfHelpers.EndsWith(ref rewriter, "startxref"))
				{
					long startxrefn = PdfHelpers.
						GetIntegerValue(currentxref.StartXref);
					long offt = 0;
					foreach (long[] mo in posList)
					{
						offt += ((mo[0] < startxrefn) ? mo[1] : 0);
					}
					diffshd += (startxrefn.ToString().Length);
					startxrefn += offt;

					// startxref moves by diff when the section it names lies past the object.
					if (startxrefn - offt > filepos)
					{
						startxrefn += diff;
					}
					diffshd -= (startxrefn.ToString().Length);
					if (startxrefn < 0)
					{
						diffshd += (startxrefn.ToString().Length);
						startxrefn = PdfHelpers.
							GetIntegerValue(currentxref.StartXref);
						diffshd -= (startxrefn.ToString().Length);
					}
					char c = ' ';
					while ("1234567890".IndexOf(c) < 0)
					{
						c = Convert.ToChar(file.Source.ReadByte());
						if ("1234567890".IndexOf(c) < 0)
						{
							rewriter.WriteByte(Convert.ToByte(c));
						}
					}
					while ("1234567890".IndexOf(c) > -1)
					{
						c = Convert.ToChar(file.Source.ReadByte());
					}
					file.Source.Seek(-1, SeekOrigin.Current);
					rewriter.Write(PdfHelpers.ConvertToBytes(startxrefn.ToString()), 0, startxrefn.ToString().Length);
				}
				// The padding goes inside the trailer dictionary before ">>".
				diffshd += 10;
				while (diffshd > 0)
				{
					saver.WriteByte(Convert.ToByte(' '));
					diffshd--;
				}
				//reset for reading
				saver.Seek(0, SeekOrigin.Begin);
				while (saver.Position < saver.Length)
				{
					output.WriteByte((byte)saver.ReadByte());
				}
				rewriter.Seek(0, SeekOrigin.Begin);
				while (rewriter.Position < rewriter.Length)
				{
					output.WriteByte((byte)rewriter.ReadByte());
				}
				saver.Close();
				rewriter.Close();
			}
		}
		// The object lies after every section, so it is written here, after the gap up to it is
		// copied.
		if (file.Source.Position <= filepos)
		{
			while (file.Source.Position != filepos)
			{
				m = (int)(filepos - file.Source.Position);
				if (m > size)
					m = size;
				file.Source.Read(b2, 0, m);
				output.Write(b2, 0, m);
			}
			file.Source.Position = endobjend;
			output.Write(PdfHelpers.ConvertToBytes(beginstr), 0, beginstr.Length);
			output.Write(nnstream.Data, 0, nnstream.Data.Length);
			output.Write(PdfHelpers.ConvertToBytes(endstr), 0, endstr.Length);
		}
		// Copies the rest of the file in chunks.
		while (file.Source.Position < file.Source.Length)
		{
			m = (int)file.Source.Length - (int)file.Source.Position;
			if (m > size)
				m = size;
			file.Source.Read(b2, 0, m);
			output.Write(b2, 0, m);
		}
	}

	/// <summary>
	/// Replaces the stream at xref.Offset with a stub object holding an empty dictionary and one
	/// data byte, then repairs offsets as RewriteSingleObject does.
	/// </summary>
	public void ReplaceWithEmptyObject(PdfStream xref)
	{
		int number = xref.Number;
		long filepos = xref.Offset;
		// For object 12 the header is 21 characters; slen adds 1 data byte and 17 trailer
		// characters, giving 39.
		String beginstr = number.ToString() + " 0 obj\n<<>>\nstream\n";
		String endstr = "\nendstream\nendobj";
		int slen = beginstr.Length + 1 + endstr.Length;
		int streamlen = file.GetStreamLength(xref.Dictionary);
		file.Source.Seek(filepos, SeekOrigin.Begin);
		while (Convert.ToChar(file.Source.ReadByte()) != '<')
			;
		file.Source.Seek(-1, SeekOrigin.Current);
		file.ReadDictionary();
		MemoryStream doc = new MemoryStream();
		while (!PdfHelpers.EndsWith(ref doc, "stream"))
		{
			doc.WriteByte(ReadSourceByte());
		}
		while (!PdfHelpers.EndsWith(ref doc, "\n"))
		{
			doc.WriteByte(ReadSourceByte());
		}
		// Skips the old data by its dictionary length before looking for "endobj".
		file.Source.Seek(streamlen, SeekOrigin.Current);
		doc = new MemoryStream();
		while (!PdfHelpers.EndsWith(ref doc, "endobj"))
		{
			doc.WriteByte(ReadSourceByte());
		}
		long endobjend = file.Source.Position;
		// New length minus old span, added to offsets past filepos.
		int diff = (int)(slen - (endobjend - filepos));
		doc.Close();
		// Without offset repair, the stub is spliced in directly.
		if (file.IsNewXref)
		{
			file.Source.Seek(0, SeekOrigin.Begin);
			while (file.Source.Position != filepos)
			{
				output.WriteByte((byte)file.Source.ReadByte());
			}
			file.Source.Seek(endobjend, SeekOrigin.Begin);
			output.Write(PdfHelpers.ConvertToBytes(beginstr), 0, beginstr.Length);
			// The single data byte that slen counted.
			output.Write(new byte[] { 255 }, 0, 1);
			output.Write(PdfHelpers.ConvertToBytes(endstr), 0, endstr.Length);
			while (file.Source.Position != file.Source.Length)
			{
				output.WriteByte((byte)file.Source.ReadByte());
			}
			return;
		}
		List<XrefEntry> newposlist = new List<XrefEntry>();
		foreach (XrefEntry pr in file.Xrefs)
		{
			int i2 = 0;
			for (int j2 = 0; j2 < newposlist.Count; j2++)
			{
				if (pr.Offset <= newposlist[j2].Offset)
					break;
				i2 = j2 + 1;
			}
			newposlist.Insert(i2, pr);
			if (pr.Dictionary["/XRefStm"] != null)
			{
				int offset = PdfHelpers.GetIntegerValue(pr.Dictionary["/XRefStm"]);
				XrefEntry newCrossRef = new XrefEntry(offset);
				newCrossRef.Type = XrefEntry.EntryType.Stream;
				file.Source.Seek(offset, SeekOrigin.Begin);
				int number2;
				PdfDictionary xen;
				file.ReadObjectHeader(out number2, out xen);
				int newoffSetval = file.GetStreamLength(xen);
				file.Source.Seek(offset, SeekOrigin.Begin);
				byte[] builder = file.ReadChunk(newoffSetval);
				newCrossRef = StreamDecoder.ParseXrefStream(new PdfStream
					(offset, number, xen, builder), file);
				newCrossRef.Dictionary = xen;
				i2 = 0;
				//in order
				for (int j2 = 0; j2 < newposlist.Count; j2++)
				{
					if (newCrossRef.Offset <= newposlist[j2].Offset)
						break;
					i2 = j2 + 1;
				}
				newposlist.Insert(i2, newCrossRef);
			}
		}
		// Shifts come from the sorted sections, the stub position and diff.
		posList = XrefBuilder.CreateFromXrefSingle(ref newposlist, filepos, this, diff);
		//reset for reading
		file.Source.Seek(0, SeekOrigin.Begin);
		int size = 8192;
		int m = 0;
		byte[] b2 = new byte[size];
		for (int h = 0; h < newposlist.Count; h++)
		{
			XrefEntry currentxref = newposlist[h];
			// The stub is written once, before the first section at or past it.
			if (filepos <= currentxref.Offset && file.Source.Position <= filepos)
			{
				while (file.Source.Position != filepos)
				{
					m = (int)(filepos - file.Source.Position);
					if (m > size)
						m = size;
					m = file.Source.Read(b2, 0, m);
					if (m <= 0)
						throw new EndOfStreamException();
					output.Write(b2, 0, m);
				}
				file.Source.Position = endobjend;
				output.Write(PdfHelpers.ConvertToBytes(beginstr), 0, beginstr.Length);
				output.Write(new byte[] { 255 }, 0, 1);
				output.Write(PdfHelpers.ConvertToBytes(endstr), 0, endstr.Length);
			}
			while (file.Source.Position != currentxref.Offset)
			{
				m = (int)(currentxref.Offset - file.Source.Position);
				if (m > size)
					m = size;
				m = file.Source.Read(b2, 0, m);
				if (m <= 0)
					throw new EndOfStreamException();
				output.Write(b2, 0, m);
			}
			if (currentxref.Type == XrefEntry.EntryType.Stream)
			{
				doc = new MemoryStream();
				while (!PdfHelpers.EndsWith(ref doc, "endobj"))
				{
					doc.WriteByte(ReadSourceByte());
				}
				String w = currentxref.Dictionary["/W"];
				w = w.Substring(1, (w.Length - 2)).Trim();
				while (w.IndexOf("  ") > -1)
				{
					w = w.Replace("  ", " ");
				}
				uint[] array1 = new uint[3];
				array1[0] = (uint)PdfHelpers.GetIntegerValue(w.Split(' ')[0]);
				array1[1] = (uint)PdfHelpers.GetIntegerValue(w.Split(' ')[1]);
				array1[2] = (uint)PdfHelpers.GetIntegerValue(w.Split(' ')[2]);
				// Row width with the middle field raised to at least 4 bytes.
				uint count = array1[0] + (array1[1] < 4 ? 4 : array1[1]) + array1[2];

				MemoryStream writer = new MemoryStream();
				foreach (XrefField x in currentxref.Fields)
				{
					byte[] thebyte = new byte[(int)array1[0]];
					byte[] another_byte = new byte[(int)(array1[1] < 4 ? 4 : array1[1])];
					byte[] thirdfield = new byte[(int)array1[2]];
					thebyte[0] = x.TypeByte;
					Array.Reverse(thebyte);
					uint val = (uint)x.Generation;
					for (int i1 = 0; i1 < thirdfield.Length; i1++)
					{
						thirdfield[i1] = (byte)(val & 0xFF);
						val = val >> 8;
					}
					Array.Reverse(thirdfield);
					val = (uint)x.Offset;
					if (x.Type != 'c')
					{
						long others = 0;
						foreach (long[] move in posList)
							others += ((move[0] < val) ? move[1] : 0);
						// Same rule as RewriteSingleObject: posList shifts, plus diff for offsets
						// past the stub.
						val = (uint)((int)val + others);
						if (val - others > filepos)
						{
							val += (uint)diff;
						}
						if (val < 0)
							val = (uint)x.Offset;
					}
					for (int i1 = 0; i1 < another_byte.Length; i1++)
					{
						another_byte[i1] = (byte)(val & 0xFF);
						val = val >> 8;
					}
					Array.Reverse(another_byte);
					writer.Write(thebyte, 0, thebyte.Length);
					writer.Write(another_byte, 0, another_byte.Length);
					writer.Write(thirdfield, 0, thirdfield.Length);
				}

				String filter = file.GetFilter(currentxref.Dictionary);
				int columns = -1;
				if (currentxref.Dictionary.DecodeParms != null)
				{
					columns = currentxref.Dictionary.DecodeParms[0].Predictor;
				}
				if (columns >= 10)
				{
					writer = RewriteRefStm.UndoPredictor(writer.ToArray(), count);
				}

				if (filter == "/FlateDecode")
				{
					MemoryStream nw = new MemoryStream();
					DeflateWriter outp = new DeflateWriter(nw, 5);
					outp.Write(writer.ToArray(), 0, (int)writer.Length);
					outp.Finish();
					writer = nw;
				}

				int dif = 0;
				MemoryStream bias;

				//length
				String lengt = currentxref.Dictionary["/Length"];
				dif += ((lengt.Length) - (writer.Length.ToString().Length));
				dif += PdfHelpers.GetIntegerValue(lengt) - (int)writer.Length;
				// /Prev gets the posList shift and diff past filepos.
				if (currentxref.Dictionary["/Prev"] != null)
				{
					String preve = currentxref.Dictionary["/Prev"];
					//prev
					long xprevno = PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Prev"]);
					long nxprevno = 0;
					foreach (long[] prevj in posList)
					{
						nxprevno += ((prevj[0] < xprevno) ? prevj[1] : 0);
					}
					xprevno += nxprevno;
					if (xprevno - nxprevno > filepos)
					{
						xprevno += diff;
					}
					dif += ((preve.Length) - (xprevno.ToString().Length));
					if (xprevno < 0)
					{
						dif -= ((preve.Length) - (xprevno.ToString().Length));
						xprevno = PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Prev"]);
					}

					int temp = PdfHelpers.IndexOf(ref doc, "/Prev") + 5;
					doc.Seek(temp, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar((byte)doc.ReadByte())) < 0)
						;
					doc.Seek(-1, SeekOrigin.Current);
					bias = PdfHelpers.SubArray(doc, (int)doc.Position);
					doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
					bias.Seek(0, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar((byte)bias.ReadByte())) > -1)
						;
					bias.Seek(-1, SeekOrigin.Current);
					doc.Seek(0, SeekOrigin.End);
					foreach (Char atom in xprevno.ToString())
					{
						doc.WriteByte(Convert.ToByte(atom));
					}
					while (bias.Position < bias.Length)
					{
						doc.WriteByte((byte)bias.ReadByte());
					}
					bias.Close();
				}

				//index
				String ids = currentxref.Dictionary["/W"];
				// /W and /Columns are rewritten for the widened rows.
				if (PdfHelpers.GetIntegerValue(ids.Substring(1, (ids.Length - 2)).Split(' ')[1]) < 4)
				{
					int start = PdfHelpers.IndexOf(ref doc, "/W ");
					if (start == -1)
						start = PdfHelpers.IndexOf(ref doc, "/W[");
					doc.Seek(start, SeekOrigin.Begin);
					while (Convert.ToChar((byte)doc.ReadByte()) != '[')
						;
					bias = PdfHelpers.SubArray(doc, (int)doc.Position);
					doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
					bias.Seek(0, SeekOrigin.Begin);
					String retMe = "";
					char c = Convert.ToChar((byte)bias.ReadByte());
					while (c != ']')
					{
						retMe += c.ToString();
						c = Convert.ToChar((byte)bias.ReadByte());
					}
					bias.Seek(-1, SeekOrigin.Current);
					String num1 = "";
					while ("1234567890".IndexOf(retMe[0]) < 0)
					{
						num1 += retMe[0];
						retMe = retMe.Substring(1);
					}
					while ("1234567890".IndexOf(retMe[0]) > -1)
					{
						num1 += retMe[0];
						retMe = retMe.Substring(1);
					}
					while ("1234567890".IndexOf(retMe[0]) < 0)
					{
						num1 += retMe[0];
						retMe = retMe.Substring(1);
					}
					num1 = num1 + "4" + retMe.Substring(1);
					retMe = num1;
					doc.Seek(0, SeekOrigin.End);
					doc.Write(PdfHelpers.ConvertToBytes(retMe), 0, retMe.Length);
					while (bias.Position < bias.Length)
					{
						doc.WriteByte((byte)bias.ReadByte());
					}
					bias.Close();
					if (PdfHelpers.IndexOf(ref doc, "/DecodeParms") != -1 && PdfHelpers.IndexOf(ref doc, "/Predictor") != -1)
					{
						String[] parts = retMe.Split(' ');
						int sum = 0;
						foreach (String wegot in parts)
						{
							if (wegot != null && wegot != "")
							{
								sum += PdfHelpers.GetIntegerValue(wegot);
							}
						}
						int sh = PdfHelpers.IndexOf(ref doc, "/DecodeParms") + 0xC;
						sh = PdfHelpers.IndexOf(ref doc, "/Columns", sh) + 8;
						doc.Seek(sh, SeekOrigin.Begin);
						while ("1234567890".IndexOf(Convert.ToChar((byte)doc.ReadByte())) < 0)
							;
						doc.Seek(-1, SeekOrigin.Current);
						bias = PdfHelpers.SubArray(doc, (int)doc.Position);
						doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
						bias.Seek(0, SeekOrigin.Begin);
						while ("1234567890".IndexOf(Convert.ToChar(bias.ReadByte())) > -1)
						{
							dif -= 1;
						}
						bias.Seek(-1, SeekOrigin.Current);
						dif += (sum.ToString().Length);
						doc.Seek(0, SeekOrigin.End);
						doc.Write(PdfHelpers.ConvertToBytes(sum.ToString()), 0, sum.ToString().Length);
						while (bias.Position < bias.Length)
						{
							doc.WriteByte((byte)bias.ReadByte());
						}
						bias.Close();
					}

				}

				//length mapper
				int lenpos = PdfHelpers.IndexOf(ref doc, "/Length") + 7;
				// /Length text is replaced with the new data length.
				doc.Seek(lenpos, SeekOrigin.Begin);
				while ("1234567890".IndexOf(Convert.ToChar(doc.ReadByte())) < 0)
					;
				doc.Seek(-1, SeekOrigin.Current);
				bias = PdfHelpers.SubArray(doc, (int)doc.Position);
				doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);

				int k1 = 0;
				bias.Seek(0, SeekOrigin.Begin);
				try
				{
					int f = PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Length"]);
					k1 = f.ToString().Length;
					while ("1234567890".IndexOf(Convert.ToChar((byte)bias.ReadByte())) > -1)
						;
					bias.Seek(-1, SeekOrigin.Current);
				}
				catch
				{
					while (Convert.ToChar((byte)bias.ReadByte()) != 'R')
					{
						k1++;
					}
					k1++;
				}

				dif -= k1;
				dif += (writer.Length.ToString().Length);
				doc.Seek(0, SeekOrigin.End);
				foreach (Char atom in writer.Length.ToString())
				{
					doc.WriteByte(Convert.ToByte(atom));
				}
				while (bias.Position < bias.Length)
				{
					doc.WriteByte((byte)bias.ReadByte());
				}
				bias.Close();
				doc.Seek(0, SeekOrigin.Begin);
				while (Matches(ref doc, "stream") == false)
				{
					output.WriteByte((byte)doc.ReadByte());
				}
				if (doc.ReadByte() == 13)
				{
					output.WriteByte((byte)13);
				}
				else
				{
					doc.Seek(-1, SeekOrigin.Current);
				}
				if (doc.ReadByte() == 10)
				{
					output.WriteByte((byte)10);
				}
				else
				{
					doc.Seek(-1, SeekOrigin.Current);
				}
				output.Write(writer.ToArray(), 0, (int)writer.Length);
				writer.Close();
				doc.Seek(PdfHelpers.GetIntegerValue(currentxref.Dictionary["/Length"]), SeekOrigin.Current);

				while (doc.Position != doc.Length)
				{
					output.WriteByte((byte)doc.ReadByte());
				}
				doc.Close();
				doc = new MemoryStream();
				while (PdfHelpers.EndsWith(ref doc, "xref") == false && PdfHelpers.EndsWith(ref doc, "obj") == false && file.Source.Position != file.Source.Length)
				{
					doc.WriteByte((byte)file.Source.ReadByte());
				}
				// At the end of the file, startxref is shifted with the same two-part rule.
				if (PdfHelpers.EndsWith(ref doc, "startxref"))
				{
					while (!PdfHelpers.EndsWith(ref doc, "%%EOF"))
					{
						doc.WriteByte(ReadSourceByte());
					}
					doc.Seek(0, SeekOrigin.Begin);
					int j2 = PdfHelpers.IndexOf(ref doc, "startxref") + 9;
					doc.Seek(j2, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar((byte)doc.ReadByte())) < 0)
						;
					doc.Seek(-1, SeekOrigin.Current);
					bias = PdfHelpers.SubArray(doc, (int)doc.Position);
					doc = PdfHelpers.SubArray(doc, 0, (int)doc.Position);
					bias.Seek(0, SeekOrigin.Begin);
					String mm = "";
					char c;
					do
					{
						c = Convert.ToChar((byte)bias.ReadByte());
						mm += c.ToString();
					}
					while ("1234567890".IndexOf(c) > -1) ;
					bias.Seek(-1, SeekOrigin.Current);
					mm = mm.Substring(0, mm.Length - 1);
					long startxrefn = PdfHelpers.GetIntegerValue(mm);
					long offt = 0;
					foreach (long[] mo in posList)
					{
						offt += ((mo[0] < startxrefn) ? mo[1] : 0);
					}
					dif -= startxrefn.ToString().Length;
					startxrefn += offt;
					if (startxrefn - offt > filepos)
					{
						startxrefn += diff;
					}
					dif += startxrefn.ToString().Length;
					if (startxrefn < 0)
					{
						dif -= startxrefn.ToString().Length;
						startxrefn = PdfHelpers.GetIntegerValue(mm);
						dif += (startxrefn.ToString().Length);
					}
					doc.Seek(0, SeekOrigin.End);
					foreach (Char atom in startxrefn.ToString())
					{
						doc.WriteByte(Convert.ToByte(atom));
					}
					while (bias.Position != bias.Length)
					{
						doc.WriteByte((byte)bias.ReadByte());
					}
					//reset for reading
					doc.Seek(0, SeekOrigin.Begin);
					while (doc.Position < doc.Length)
					{
						output.WriteByte((byte)doc.ReadByte());
					}
					doc.Close();
				}
				else
				{
					file.Source.Seek(-1 * doc.Length, SeekOrigin.Current);
				}
				// Base padding after this xref stream is posList[h][1] - 2 spaces.
				long getemall = posList[h][1] - 2;
				String complete = "\r\n";
				while (getemall > 0)
				{
					complete += " ";
					getemall--;
				}
				// Throws when dif exceeds the reserved base spaces, so the stub rewrite fails here
				// instead of writing that extra padding.
				if (dif > complete.Length - 2)
				{
					throw new Exception("xrefstmpadding needs to be larger");
				}
				// Positive dif adds spaces, and negative dif trims them from the end of the
				// padding.
				while (dif > 0)
				{
					complete += " ";
					dif--;
				}
				if (dif < 0)
				{
					complete = complete.Substring(0, complete.Length + dif);
				}
				// No padding is written when the section ends the file.
				if (file.Source.Position != file.Source.Length)
				{
					output.Write(PdfHelpers.ConvertToBytes(complete), 0, complete.Length);
				}
			}
			else if (currentxref.Type == XrefEntry.EntryType.Table)
			{
				// Table lines are shifted by posList, plus diff past the stub.
				MemoryStream rewriter = CRLFRead();
				while (!PdfHelpers.Contains(ref rewriter, "trailer"))
				{
					String lines = "";
					foreach (byte b1 in rewriter.ToArray())
					{
						lines += Convert.ToChar(b1).ToString();
					}
					String[] templines = lines.Split(' ');
					if (templines.Length >= 3)
					{
						if (PdfHelpers.ContainsChar(templines[2], 'n') || PdfHelpers.ContainsChar(templines[2], 'f'))
						{
							int count = templines[0].Length;
							long val5 = PdfHelpers.GetIntegerValue(templines[0]);
							long others = 0;
							foreach (long[] valcomp in posList)
							{
								others += ((valcomp[0] < val5) ? valcomp[1] : 0);
							}
							val5 += others;
							// diff applies only when the original entry offset was past filepos.
							if (val5 - others > filepos)
							{
								val5 += diff;
							}
							if (val5 < 0)
								val5 = PdfHelpers.GetIntegerValue(templines[0]);
							templines[0] = val5.ToString();
							while (templines[0].Length < count)
							{
								templines[0] = "0" + templines[0];
							}
							lines = templines[0] + " " + templines[1] + " " + templines[2];
						}
					}
					for (int r = 3; r < templines.Length; r++)
					{
						lines += " " + templines[r];
					}
					output.Write(PdfHelpers.ConvertToBytes(lines), 0, lines.Length);
					rewriter = CRLFRead();
				}
				while (!PdfHelpers.EndsWith(ref rewriter, "xref"))
				{
					rewriter.WriteByte(ReadSourceByte());
				}

				// A following section's "xref" is handed back to the source.
				if (!PdfHelpers.EndsWith(ref rewriter, "startxref"))
				{
					file.Source.Seek(-4, SeekOrigin.Current);
					rewriter = PdfHelpers.SubArray(rewriter, 0, (int)rewriter.Length - 4);
				}
				int diffshd = 0;
				MemoryStream bias;
				if (currentxref.Dictionary["/Prev"] != null)
				{
					long xprevno = PdfHelpers.
						GetIntegerValue(currentxref.Dictionary["/Prev"]);
					long nxprevno = 0;
					foreach (long[] prevj in posList)
					{
						nxprevno += ((prevj[0] < xprevno) ? prevj[1] : 0);
					}
					diffshd += (xprevno.ToString().Length);
					xprevno += nxprevno;
					// /Prev in the trailer moves by diff only when its original value was past the
					// stub.
					if (xprevno - nxprevno > filepos)
					{
						xprevno += diff;
					}
					diffshd -= (xprevno.ToString().Length);
					if (xprevno < 0)
					{
						diffshd += (xprevno.ToString().Length);
						xprevno = PdfHelpers.
							GetIntegerValue(currentxref.Dictionary["/Prev"]);
						diffshd -= (xprevno.ToString().Length);
					}
					int temp = PdfHelpers.IndexOf(ref rewriter, "/Prev") + 5;
					rewriter.Seek(temp, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar(
						(byte)rewriter.ReadByte())) < 0)
						;
					rewriter.Seek(-1, SeekOrigin.Current);
					bias = PdfHelpers.SubArray(rewriter, (int)rewriter.Position);
					rewriter = PdfHelpers.SubArray(rewriter, 0, (int)rewriter.Position);
					bias.Seek(0, SeekOrigin.Begin);
					while ("1234567890".IndexOf(
						Convert.ToChar((byte)bias.ReadByte())) > -1)
						;
					bias.Seek(-1, SeekOrigin.Current);
					rewriter.Seek(0, SeekOrigin.End);
					foreach (Char atom in xprevno.ToString())
					{
						rewriter.WriteByte(Convert.ToByte(atom));
					}
					while (bias.Position != bias.Length)
					{
						rewriter.WriteByte((byte)bias.ReadByte());
					}
					bias.Close();
				}
				//and now for the hybrid section xref stm
				if (currentxref.Dictionary["/XRefStm"] != null)
				{
					// /XRefStm is shifted and spliced in with the same rule.
					long xprevno = PdfHelpers
					.GetIntegerValue(currentxref.Dictionary["/XRefStm"]);
					long nxprevno = 0;
					foreach (long[] prevj in posList)
					{
						nxprevno += ((prevj[0] < xprevno) ? prevj[1] : 0);
					}
					diffshd += (xprevno.ToString().Length);
					if (xprevno < 0)
					{
						diffshd += (xprevno.ToString().Length);
						xprevno = PdfHelpers
							.GetIntegerValue(currentxref.Dictionary["/XRefStm"]);
						diffshd -= (xprevno.ToString().Length);
					}
					xprevno += nxprevno;
					if (xprevno - nxprevno > filepos)
					{
						xprevno += diff;
					}
					diffshd -= (xprevno.ToString().Length);
					int temp = PdfHelpers.IndexOf(ref rewriter, "/XRefStm") + 8;
					rewriter.Seek(temp, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar((
						byte)rewriter.ReadByte())) < 0)
						;
					rewriter.Seek(-1, SeekOrigin.Current);
					bias = PdfHelpers.SubArray(rewriter, (int)rewriter.Position);
					rewriter = PdfHelpers.SubArray(rewriter, 0, (int)rewriter.Position);
					bias.Seek(0, SeekOrigin.Begin);
					while ("1234567890".IndexOf(Convert.ToChar(
						(byte)bias.ReadByte())) > -1)
						;
					bias.Seek(-1, SeekOrigin.Current);
					rewriter.Seek(0, SeekOrigin.End);
					foreach (Char atom in xprevno.ToString())
					{
						rewriter.WriteByte(Convert.ToByte(atom));
					}
					while (bias.Position != bias.Length)
					{
						rewriter.WriteByte((byte)bias.ReadByte());
					}
					bias.Close();
				}

				int s = PdfHelpers.LastIndexOf(ref rewriter, ">>");
				MemoryStream saver = PdfHelpers.SubArray(rewriter, 0, s);
				rewriter = PdfHelpers.SubArray(rewriter, s);
				if (PdfHelpers.EndsWith(ref rewriter, "startxref"))
				{
					long startxrefn = PdfHelpers.
						GetIntegerValue(currentxref.StartXref);
					long offt = 0;
					foreach (long[] mo in posList)
					{
						offt += ((mo[0] < startxrefn) ? mo[1] : 0);
					}
					diffshd += (startxrefn.ToString().Length);
					startxrefn += offt;

					// startxref follows the same rule as the other pointers.
					if (startxrefn - offt > filepos)
					{
						startxrefn += diff;
					}
					diffshd -= (startxrefn.ToString().Length);
					if (startxrefn < 0)
					{
						diffshd += (startxrefn.ToString().Length);
						startxrefn = PdfHelpers.
							GetIntegerValue(currentxref.StartXref);
						diffshd -= (startxrefn.ToString().Length);
					}
					char c = ' ';
					while ("1234567890".IndexOf(c) < 0)
					{
						c = Convert.ToChar(file.Source.ReadByte());
						if ("1234567890".IndexOf(c) < 0)
						{
							rewriter.WriteByte(Convert.ToByte(c));
						}
					}
					while ("1234567890".IndexOf(c) > -1)
					{
						c = Convert.ToChar(file.Source.ReadByte());
					}
					file.Source.Seek(-1, SeekOrigin.Current);
					rewriter.Write(PdfHelpers.ConvertToBytes(startxrefn.ToString()), 0, startxrefn.ToString().Length);
				}
				// Padding before ">>" makes up for any digit count changes.
				diffshd += 10;
				while (diffshd > 0)
				{
					saver.WriteByte(Convert.ToByte(' '));
					diffshd--;
				}
				//reset for reading
				saver.Seek(0, SeekOrigin.Begin);
				while (saver.Position < saver.Length)
				{
					output.WriteByte((byte)saver.ReadByte());
				}
				rewriter.Seek(0, SeekOrigin.Begin);
				while (rewriter.Position < rewriter.Length)
				{
					output.WriteByte((byte)rewriter.ReadByte());
				}
				saver.Close();
				rewriter.Close();
			}
		}
		// Stub that lies after every section.
		if (file.Source.Position <= filepos)
		{
			while (file.Source.Position != filepos)
			{
				m = (int)(filepos - file.Source.Position);
				if (m > size)
					m = size;
				file.Source.Read(b2, 0, m);
				output.Write(b2, 0, m);
			}
			file.Source.Position = endobjend;
			output.Write(PdfHelpers.ConvertToBytes(beginstr), 0, beginstr.Length);
			output.Write(new byte[] { 255 }, 0, 1);
			output.Write(PdfHelpers.ConvertToBytes(endstr), 0, endstr.Length);
		}
		while (file.Source.Position < file.Source.Length)
		{
			m = (int)file.Source.Length - (int)file.Source.Position;
			if (m > size)
				m = size;
			file.Source.Read(b2, 0, m);
			output.Write(b2, 0, m);
		}
	}

	/// <summary>
	/// Orders replaced-span entries by their start offset, element [0].
	/// </summary>
	private class OffsetComparer : IComparer<long[]>
	{
		public int Compare(long[] x, long[] y)
		{
			// Returns only the sign of the long difference, so no cast to int can overflow. For
			// example, 3000 against 1000 gives 1.
			long a = x[0] - y[0];
			if (a > 0)
				return 1;
			if (a < 0)
				return -1;
			return 0;
		}
	}
}
