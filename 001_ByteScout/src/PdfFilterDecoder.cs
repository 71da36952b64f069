/*
 * Decodes PDF stream bytes by running them through each filter named in the stream dictionary, in
 * order, with each filter's output feeding the next, and then undoing PNG-style predictors when
 * decode parameters ask for them. DecodeStreamData parses the filter list and /DecodeParms and
 * hands each filter to a helper here or to an outside codec. ParseXrefStream uses it to read
 * cross-reference streams, then splits the decoded bytes into fixed-width entries for an
 * XrefStreamWriter. ApplyPredictor serves both paths. JBIG2 decoding calls back into
 * DecodeStreamData to decode its globals stream.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Collections.Generic;

internal class PdfFilterDecoder
{
	public static void DiscardBytes(byte[] buffer)
	{
	}

	/// <summary>
	/// Decode a PDF stream by passing it through one or more filters
	/// </summary>
	/// <param name="stream">The stream object holding the raw data and its dictionary</param>
	/// <param name="document">The document the stream belongs to</param>
	/// <returns></returns>
	public static byte[] DecodeStreamData(StreamObject stream, PdfDocument document)
	{
		byte[] rawData = stream.Data;
		
		// A missing data array yields null. A missing dictionary or filter entry returns the raw
		// bytes unchanged.
		if(rawData == null)
			return null;
		
		byte[] result = rawData;
		PdfDictionary dict = stream.Dictionary;
		
		if(dict == null)
			return result;
		
		string filter = document.GetFilterName(dict);
		
		if(filter == null)
			return result;
		
		// An array such as "[/FlateDecode /DCTDecode]" loses its brackets and spaces to become
		// "/FlateDecode/DCTDecode". Dropping the leading slash and splitting on '/' then gives
		// {"FlateDecode", "DCTDecode"}.
		if(PdfUtil.StartsWithChar(filter, '['))
			filter = filter.Substring(1, filter.Length - 2).Replace(" ", "");
		
		if(PdfUtil.StartsWithChar(filter, '/'))
			filter = filter.Substring(1);
		
		string[] fltrs = filter.Split('/');
		PdfDictionary[] decparms = null;
		string decodeParmsText = dict["/DecodeParms"];
		
		if(decodeParmsText != null)
		{
			// "null" placeholders are dropped, so "[null 12 0 R]" still reduces to the three
			// tokens of an indirect reference. That reference is resolved to a single parameters
			// dictionary. Any other text falls back to the parsed dict.DecodeParms.
			decodeParmsText = decodeParmsText.Trim(new char[]{'[', ']', ' '});
			string[] sdec = decodeParmsText.Split(' ');
			List<string> decp = new List<string>(sdec);
			decp.RemoveAll(value => value == "null");
			sdec = decp.ToArray();

			if(sdec.Length == 3 && sdec[2].ToUpper() == "R")
			{
				int objidx = PdfUtil.ParseInt(sdec[0]);
				PdfDictionary dic = document.GetObject(objidx);
				decparms = new List<PdfDictionary>{dic}.ToArray();
			}
			else
				decparms = dict.DecodeParms;
		}
		
		// An empty dictionary stands in when no parameters exist. Inside the loop, filter p takes
		// entry p when one exists; otherwise the previous filter's parameters carry over.
		PdfDictionary decp2 = (decparms == null || decparms.Length == 0 ? new PdfDictionary("<<>>") : decparms[0]);
		
		for(int p = 0; p < fltrs.Length; p++)
		{
			if(decparms != null && p < decparms.Length)
				decp2 = decparms[p];
			
			string fname = fltrs[p].Trim();
			
			switch(fname)
			{
				case "LZWDecode":
				case "LZW":
					
					// In strict mode LZW only marks the document invalid and records a message;
					// the data is still decoded.
					if(document.StrictMode == true)
					{
						document.IsValid = false;
						document.AddMessage(ErrorMessages.LzwNotAllowed);
					}

					result = DecodeLzw(result, decp2);
					break;
				
				case "A85":
				case "ASCII85Decode":
					result = Ascii85Filter.Decode(result);
					break;
				
				case "AHx":
				case "ASCIIHexDecode":
					result = AsciiHexFilter.DecodeHex(result);
					break;
				
				case "RunLengthDecode":
				case "RL":
					result = DecodeRunLength(result);
					break;
				
				case "FlateDecode":
				case "Fl":
					result = DecodeFlate(result);
					break;
				
				case "DCT":
				case "DCTDecode":
					// Only CMYK JPEG data is re-decoded here; other DCT data passes through still
					// compressed.
					if(dict.ColorSpace == "/DeviceCMYK")
						result = DecodeCmykJpeg(result, dict);
					break;
				
				case "CCF":
				case "CCITTFaxDecode":
					result = DecodeCcittFax(result, stream, decp2, document);
					break;
			  
				case "Crypt":
					throw new UnsupportedFilterException("Encryption decode not implemented");		
				
				case "JBIG2Decode":
				case "JBIG2":
					result = DecodeJbig2(result, decp2, document, dict);
					break;
				
				case "JPXDecode":
				case "JPX":
				
					// Any exception here leaves result null, including the one raised when the
					// OpenJPEG library is unavailable.
					try
					{
						if(NativeLibraryLoader.IsOpenJpegAvailable() == true)
							result = DecodeJpx(result, document, stream);
						else
							throw new RenderException2("jpx");
					}
					catch { result = null; }

					break;

				// Unrecognised filter names leave the data unchanged.
				default:
					break;
			}
			
			// Predictor values of 10 and up are the PNG predictors. They are undone after every
			// filter whose current parameters (possibly carried over) ask for them.
			if(decparms != null && decp2.Predictor >= 10)
			{
				// Bit depth comes from the parameters only when they hold /BitsPerComponent or
				// /BPC; otherwise the stream dictionary supplies it.
				int bitsPerComponent = decp2.ContainsKey("/BitsPerComponent") == true || decp2.ContainsKey("/BPC") == true ? decp2.BitsPerComponent : dict.BitsPerComponent;
				int colors = decp2.Colors;

				if(colors < 1)
					colors = dict.Colors;

				if(dict["/BitsPerComponent"] != null && dict["/BitsPerComponent"] == "1" && colors == 1)
					bitsPerComponent = 1;

				// If no color count was found, it is guessed from the color space name: Indexed,
				// Separation or a name containing "/G" give 1, RGB gives 3, Gray 1 and CMYK 4.
				if(colors < 1 && dict.HasType("/XRef") == false)
				{
					if(dict.ColorSpace.IndexOf("/Indexed") > -1 || dict.ColorSpace.IndexOf("/Separation") > -1 || dict.ColorSpace.IndexOf("/G") > -1)
						colors = 1;
					else if(dict.ColorSpace.IndexOf("DeviceRGB") > -1)
						colors = 3;
					else if(dict.ColorSpace.IndexOf("DeviceGray") > -1)
						colors = 1;
					else if(dict.ColorSpace.IndexOf("DeviceCMYK") > -1)
						colors = 4;
				}
				
				// Cross-reference streams are skipped here because ParseXrefStream undoes their
				// predictor itself, using the entry width as the column count.
				if(dict.HasType("/XRef") == false)
				{
					try
					{
						result = ApplyPredictor(result, document.GetImageWidth(dict), colors, bitsPerComponent);
					}
					catch(Exception ex)
					{
						// A 1-bit single-channel image is retried as 8-bit. For width 100 the row
						// length grows from (100+7)/8 = 13 bytes to 100, which changes where each
						// row's filter byte is expected.
						if(ex.Message == "invalid predictor type" && colors == 1 && bitsPerComponent == 1) //Try again
						{
							result = ApplyPredictor(result, document.GetImageWidth(dict), 1, 8);
						}
						else
							throw;
					}
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// The values match the transform byte of an Adobe APP14 JPEG segment.
	/// </summary>
	private enum AdobeColorTransform
	{
		None = 0,
		YCbCr = 1,
		YCCK = 2,
		Unspecified = -1
	};
	
	/// <summary>
	/// Scans the JPEG bytes for an APP14 marker (FF EE) and stops at the first quantization table
	/// marker (FF DB). After the two-byte segment length, the five bytes must read "Adobe". The
	/// transform byte then sits 13 bytes past the length field: 2 for the length, 5 for the name,
	/// and 2 each for the version and two flag words.
	/// </summary>
	private static AdobeColorTransform GetAdobeColorTransform(byte[] data)
	{
		int transform = -1;
		int end = data.Length - 2;
		int pos = 0;

		while(pos < end)
		{
			if (data[pos] == 255 && data[pos + 1] == 0xDB)
				break;
			
			if (data[pos] == 255 && data[pos + 1] == 0xEE)
			{
				pos += 2;
				
				byte[] name = new byte[]{data[pos + 2], data[pos + 3], data[pos + 4], data[pos + 5], data[pos + 6]};
				
				// The position has already moved past the marker, so a non-Adobe APP14 segment
				// simply resumes the scan.
				if(Encoding.ASCII.GetString(name) != "Adobe")
					continue;
				
				transform = data[pos + 13];
				break;
			}
			
			pos++;
		}
		
		switch(transform)
		{
			case -1:
			default:
				return AdobeColorTransform.Unspecified;
			case 0:
				return AdobeColorTransform.None;
			case 1:
				return AdobeColorTransform.YCbCr;
			case 2:
				return AdobeColorTransform.YCCK;
		}
	}
	
	public static bool IsCmykImage(Image image)
	{
		// Looks for the GDI+ image flag names containing Cmyk or Ycck in the flags' text form.
		ImageFlags flags = (ImageFlags)Enum.Parse(typeof(ImageFlags), image.Flags.ToString());
		string flagText = flags.ToString();
		
		if(flagText.IndexOf("Ycck") > -1 || flagText.IndexOf("Cmyk") > -1)
			return true;
		else
			return false;
	}
	
	public static Bitmap ToRgb24Bitmap(Bitmap source)
	{
		// Returns a 24-bit RGB copy and disposes the source, so callers must not use the source
		// bitmap afterwards.
		Bitmap converted = source.Clone(new Rectangle(0, 0, source.Width, source.Height), PixelFormat.Format24bppRgb);
		PdfUtil.DisposeBitmap(ref source);
		return converted;
	}
	
	private static byte[] DecodeJpx(byte[] data, PdfDocument document, StreamObject stream)
	{
		// The color space decides which conversion flags go to ImageBytesConverter: one flag for
		// Indexed, another for DeviceCMYK, and neither otherwise.
		string colorSpace = document.GetColorSpaceName(ref stream);

		if(colorSpace.IndexOf("/Indexed") > -1)
			return ImageBytesConverter.ImageToBytes(data, false, true);
		else if(colorSpace == "/DeviceCMYK")
			return ImageBytesConverter.ImageToBytes(data, true, false);

		return ImageBytesConverter.ImageToBytes(data, false, false);
	}

	private static byte[] DecodeCmykJpeg(byte[] data, PdfDictionary dict)
	{
		bool invert = false;
		
		// A /Decode array of [1 0] marks inverted CMYK. The entry is removed from the dictionary,
		// and the inversion is passed to the decoder instead.
		if(dict.ContainsKey("/Decode") == true)
		{
			string decode = dict["/Decode"];
			decode = decode.Substring(1, decode.Length - 2).Trim();

			string[] values = decode.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
			
			if(PdfUtil.ParseFloat(values[0]) == 1f && PdfUtil.ParseFloat(values[1]) == 0)
			{
				dict.Remove("/Decode");
				invert = true;
			}
		}

		byte[] decoded = CmykJpegDecoder.Decode(data, invert);
		
		if (decoded == null || decoded.Length == 0)
			return null;

		// GDI+ needs the source stream to stay open for the life of an image built from it, so the
		// stream is kept alive in Tag.
		MemoryStream imageStream = new MemoryStream(decoded);
		Bitmap bitmap = (Bitmap)Image.FromStream(imageStream);
		bitmap.Tag = imageStream;
		
		if (bitmap == null)
			return null;

		Bitmap converted = null;
		if (IsCmykImage(bitmap))
			converted = ToRgb24Bitmap(bitmap);
		else
			converted = bitmap;

		// The returned bytes form a complete BMP file, not raw pixel rows.
		MemoryStream output = new MemoryStream();
		converted.Save(output, ImageFormat.Bmp);
		output.Flush();
		
		PdfUtil.DisposeBitmap(ref converted);
		
		return output.ToArray();
	}

	private static byte[] DecodeJbig2(byte[] data, PdfDictionary decodeParms, PdfDocument document, PdfDictionary streamDict)
	{
		byte[] globals = null;
		
		// The /JBIG2Globals reference is decoded through the full filter pipeline. An empty result
		// counts as having no globals.
		if(decodeParms["/JBIG2Globals"] != null)
		{
			int globalsObject = PdfUtil.GetObjectNumber(decodeParms["/JBIG2Globals"]);
			byte[] deStr = DecodeStreamData(document.GetStreamByNumber(globalsObject), document);
			
			if(deStr != null && deStr.Length == 0)
				deStr = null;

			globals = deStr;
		}
		
		return ContentDecryptor.DecryptData(data, globals);
	}
	
	private static byte[] DecodeCcittFax(byte[] data, StreamObject stream, PdfDictionary decodeParms, PdfDocument document)
	{
		// The width comes from the image dictionary unless /Columns parses as an integer. K
		// defaults to 0 when absent or unparsable.
		int columns = document.GetImageWidth(stream.Dictionary);

		if(decodeParms.ContainsKey("/Columns"))
			PdfUtil.TryParseInt(decodeParms["/Columns"], ref columns);
		
		int rows = document.GetImageHeight(stream.Dictionary);
		bool blackIs1 = false;
		bool encodedByteAlign = false;
		int k = 0;
		
		int kObject;
		string kText;
		
		// /K may be an indirect reference. In that case the referenced object's text is fetched
		// and trimmed of newlines before parsing.
		if(PdfUtil.TryParseReference(decodeParms["/K"], out kObject) == true)
			kText = document.GetObjectString(kObject).Trim(new char[]{'\n'});
		else
			kText = decodeParms["/K"];
		
		PdfUtil.TryParseInt(kText, ref k);
		
		string value = decodeParms["/BlackIs1"];
		
		// bool.Parse accepts only true/false text, ignoring case, and throws on anything else.
		if(value != null)
			blackIs1 = bool.Parse(value);
		
		value = decodeParms["/EncodedByteAlign"];
		
		if(value != null)
			encodedByteAlign = bool.Parse(value);
		
		int damagedRows = 0;
		bool endOfLine = false;
		value = decodeParms["/DamagedRowsBeforeError"];
		
		if(value != null)
			PdfUtil.TryParseInt(value, ref damagedRows);
		
		value = decodeParms["/EndOfLine"];
		
		if(value != null)
			endOfLine = bool.Parse(value);

		byte[] decoded;

		// If the first attempt throws anything, decoding is retried with EncodedByteAlign flipped.
		// Only a CcittFaxException from that retry turns into a null result; other exceptions
		// propagate.
		try
		{
			try
			{
				if(endOfLine && damagedRows > 0)
					decoded = CcittFaxDecoder.DecodeWithDamagedRows(data, k, columns, rows, encodedByteAlign, damagedRows);
				else
					decoded = CcittFaxDecoder.Decode(data, k, columns, rows, encodedByteAlign);
			}
			catch
			{
				decoded = CcittFaxDecoder.Decode(data, k, columns, rows, !encodedByteAlign);
			}
		}
		catch(CcittFaxException)
		{
			return null;
		}
		
		// Unless /BlackIs1 is true, every output byte is inverted, so 0x0F becomes 0xF0.
		if(blackIs1 == false)
		{
			int length = decoded.Length;

			for(int pp = 0; pp < length; pp++)
				decoded[pp] ^= 0xFF;
		}
		
		return decoded;
	}

	public static byte[] DecodeRunLength(byte[] data)
	{
		return RunLengthCodec.DecodeRunLength(data);
	}

	private static byte[] DecodeLzw(byte[] data, PdfDictionary decodeParms)
	{
		MemoryStream input = new MemoryStream(data);
		return FilterDecoder.DecodeFully(input, decodeParms).ToArray();
	}

	/// <summary>
	/// Strict inflation is tried first and returns null on any error. The lenient pass then keeps
	/// whatever was produced before the error.
	/// </summary>
	public static byte[] DecodeFlate(byte[] data)
	{
		byte[] inflated;
		
		if((inflated = Inflate(data, true)) != null)
			return inflated;

		return Inflate(data, false);
	}

	private static byte[] Inflate(byte[] data, bool strict)
	{
		MemoryStream input = new MemoryStream(data);
		ZlibInputStream inflater = new ZlibInputStream(input);
		MemoryStream output = new MemoryStream();
		// Lenient mode reads one byte at a time, so the output holds every byte produced before
		// the stream fails.
		byte[] buffer = new byte[strict ? 4092 : 1];

		try
		{
			int count;

			while ((count = inflater.Read(buffer, 0, buffer.Length)) > 0)
				output.Write(buffer, 0, count);
			
			inflater.Close();            
			output.Close();
			
			// MemoryStream.ToArray still works after Close, and the catch path relies on this too.
			return output.ToArray();
		}
		catch
		{
			if(strict == true)
				return null;

			return output.ToArray();
		}
		finally
		{
			input.Dispose();
			inflater.Dispose();
			output.Dispose();
		}
	}
		
	public static XrefStreamWriter ParseXrefStream(StreamObject stream, PdfDocument document)
	{
		XrefStreamWriter writer = new XrefStreamWriter(stream.ObjectNumber);
		writer.EntryType = default(XrefStreamWriter.EntryType2);

		PdfDictionary decodeParms = null;
		// Only the first decode parameters dictionary decides whether a predictor is undone.
		PdfDictionary[] decparms = stream.Dictionary.DecodeParms;
		
		if(decparms != null)
			decodeParms = stream.Dictionary.DecodeParms[0];

		byte[] deStr = DecodeStreamData(stream, document);
		int[] indices = null;
		
		int[] widths = PdfUtil.ParseIntArray(stream.Dictionary["/W"]);

		// /W must hold three non-negative widths whose sum is positive and fits in an int, since
		// the sum becomes the entry size and a divisor.
		if(widths == null || widths.Length < 3 || widths[0] < 0 || widths[1] < 0 || widths[2] < 0
			|| (long)widths[0] + widths[1] + widths[2] > int.MaxValue || widths[0] + widths[1] + widths[2] == 0)
			throw new InvalidDataException("Invalid /W entry in cross-reference stream");

		int fcount = widths[0] + widths[1] + widths[2];
		
		// The predictor runs with one 8-bit color and columns equal to the entry width, so each
		// PNG row is one entry. For /W [1 2 1] each row is 4 data bytes plus a filter byte.
		if(document.GetFilterName(stream.Dictionary) != null && decodeParms != null && decodeParms.Predictor >= 10)
			deStr = UndoPngPredictor(deStr, fcount);

		// /Index holds (first, count) pairs that are expanded into object numbers, capped at the
		// number of whole entries present. For example, [0 3 10 2] gives 0, 1, 2, 10, 11. An
		// odd-length array is ignored, and entries are then numbered from 0.
		if(stream.Dictionary.Contains("/Index") == true)
		{
			int[] ranges = PdfUtil.ParseIntArray(stream.Dictionary["/Index"]);

			if(ranges.Length % 2 == 0)
			{
				int maxEntries = deStr.Length / fcount;
				List<int> cls = new List<int>(Math.Min(ranges.Length / 2, maxEntries));

				for(int i = 0; i < ranges.Length && cls.Count < maxEntries; i += 2)
				{
					cls.Add(ranges[i]);

					for(int j = 1; j < ranges[i + 1] && cls.Count < maxEntries && (long)ranges[i] + j <= int.MaxValue; j++)
						cls.Add(ranges[i] + j);
				}
				
				indices = cls.ToArray();
			}
		}

		int idx = 0;
		int upto = 0;
		
		// Entries are read only while a whole fcount-byte entry remains; trailing bytes are
		// ignored.
		while(idx < deStr.Length && deStr.Length - idx >= fcount)
		{
			//get the entry info
			byte[] entry = new byte[fcount];
			Array.Copy(deStr, idx, entry, 0, fcount);

			// Fields are stored big-endian. Each is reversed and zero-padded for
			// BitConverter.ToInt32. An offset field {0x01, 0x02} becomes {0x02, 0x01, 0, 0}, which
			// reads as 258.
			byte[] typeField = new byte[widths[0]];
			Array.Copy(deStr, idx, typeField, 0, typeField.Length);
			Array.Reverse(typeField);
			
			byte[] offsetField = new byte[widths[1]];
			Array.Copy(deStr, idx + typeField.Length, offsetField, 0, offsetField.Length);
			Array.Reverse(offsetField);
			
			byte[] generationField = new byte[widths[2]];
			Array.Copy(deStr, idx + typeField.Length + offsetField.Length, generationField, 0, generationField.Length);
			Array.Reverse(generationField);

			// A type field of width 0 defaults to type 1. Type 0 is a free entry, 1 an in-use
			// entry and 2 an entry in an object stream; any other type is kept as 'n'.
			int ctyp = widths[0] == 0 ? 1 : BitConverter.ToInt32(PadToFourBytes(typeField), 0);
			int oct = BitConverter.ToInt32(PadToFourBytes(offsetField), 0);
			int generation = BitConverter.ToInt32(PadToFourBytes(generationField), 0);
			char entryKind = 'n';
			
			switch(ctyp)
			{
				case 0: entryKind = 'f'; break;
				case 1: entryKind = 'n'; break;
				case 2: entryKind = 'c'; break;
			}
			
			// Entries take their object numbers from the /Index list while it lasts, and otherwise
			// from their running position.
			if(indices != null && indices.Length > upto)
				writer.AddEntry(indices[upto], new XRefEntry(oct, generation, entryKind));
			else
				writer.AddEntry(upto, new XRefEntry(oct, generation, entryKind));
			
			//Next entry
			idx += fcount;
			upto++;
		}

		return writer;
	}
	
	private static byte[] PadToFourBytes(byte[] data)
	{
		int length = data.Length;

		// The loop body returns on its first pass, so it acts as an if. Arrays of 4 or more bytes
		// come back unchanged, and an empty array becomes four zeros.
		while(length <= 3)
		{
			byte[] padded = new byte[4];
			
			for(int pp = 0; pp < data.Length; pp++)
				padded[pp] = data[pp];
			
			return padded;
		}
		
		return data;
	}
	
	public static byte[] UndoPngPredictor(byte[] data, int columns)
	{
		return ApplyPredictor(data, columns, 1, 8);
	}

	/// <summary>
	/// Each input row is a PNG filter-type byte followed by rowLength bytes: 0 None, 1 Sub, 2 Up, 3
	/// Average, 4 Paeth. For 3 colors at 8 bits and 10 columns, bytesPerPixel is 3 and rowLength is
	/// 30. Byte sums wrap modulo 256.
	/// </summary>
	public static byte[] ApplyPredictor(byte[] data, int columns, int colors, int bitsPerComponent)
	{
		MemoryStream input = new MemoryStream(data);
		MemoryStream output = new MemoryStream(data.Length);
		// Depths below one byte still give one byte per pixel: 1 color at 1 bit gives (1+7)/8 = 1.
		int bytesPerPixel = (colors * bitsPerComponent + 7) / 8;
		int rowLength = (colors * columns * bitsPerComponent + 7) / 8;

		byte[] curr = new byte[rowLength];
		// The prior row starts as all zeros, so Up, Average and Paeth on the first row see a zero
		// row above.
		byte[] prior = new byte[rowLength];

		do
		{
			int filter = 0;

			try
			{
				filter = input.ReadByte();

				if (filter < 0)
					return output.ToArray();

				int read = 0;

				while (read < rowLength)
				{
					int count = input.Read(curr, read, rowLength - read);

					// A truncated final row shrinks rowLength to the bytes actually read, so the
					// filter loops touch only those bytes.
					if (count <= 0)
					{
						rowLength = read;
						break;
					}

					read += count;
				}
			}
			catch
			{
				return output.ToArray();
			}

			switch (filter)
			{
				case 0:
					break;

				case 1:
					for (int p = bytesPerPixel; p < rowLength; p++)
						curr[p] += curr[p - bytesPerPixel];

					break;

				case 2:
					for (int p = 0; p < rowLength; p++)
						curr[p] += prior[p];

					break;

				case 3:
					for (int p = 0; p < bytesPerPixel; p++)
						curr[p] += (byte)(prior[p] / 2);
					
					for (int p = bytesPerPixel; p < rowLength; p++)
						curr[p] += (byte)(((curr[p - bytesPerPixel] & 0xff) + (prior[p] & 0xff)) / 2);

					break;

				case 4:
					for (int p = 0; p < bytesPerPixel; p++)
						curr[p] += prior[p];

					for (int p = bytesPerPixel; p < rowLength; p++)
					{
						// x is the byte to the left, y the byte above and z the byte above-left.
						// The one nearest to x+y-z wins, with ties favoring x, then y.
						int x = curr[p - bytesPerPixel] & 0xff;
						int y = prior[p] & 0xff;
						int z = prior[p - bytesPerPixel] & 0xff;
						int est = x + y - z;
						int dist1 = Math.Abs(est - x);
						int dist2 = Math.Abs(est - y);
						int dist3 = Math.Abs(est - z);
						int min;

						if (dist1 <= dist2 && dist1 <= dist3)
							min = x;
						else if (dist2 <= dist3)
							min = y;
						else
							min = z;

						curr[p] += (byte)min;
					}

					break;

				default:
					// DecodeStreamData matches this exact message to decide on its 8-bit retry.
					throw new Exception("invalid predictor type");
			}

			output.Write(curr, 0, curr.Length);

			// The buffers are swapped so that the row just decoded becomes the prior row for the
			// next pass.
			byte[] swap = prior;
			prior = curr;
			curr = swap;
		}
		while (input.Position != input.Length);
		
		return output.ToArray();
	}
}
