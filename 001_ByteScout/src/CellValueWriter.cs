/*
 * Encodes single cell values with the same kind bytes that ArrayValueRecord decodes: 0 blank, 1
 * number, 2 text, 4 boolean, 16 error. Blank, number, boolean and error each produce exactly nine
 * bytes. Text length follows the string encoder's output.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet;

internal class CellValueWriter
{
	internal static byte[] EncodeBlank()
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.Add(0);
		buffer.AddRange(new byte[8]);
		return buffer.ToArray();
	}

	internal static byte[] EncodeNumber(double value)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.Add(1);
		buffer.AddRange(BitConverter.GetBytes(value));
		return buffer.ToArray();
	}

	internal static byte[] EncodeText(string value)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.Add(2);
		buffer.AddRange(StringCodec.EncodeWordLengthUnicode(value));
		return buffer.ToArray();
	}

	internal static byte[] EncodeBoolean(string value)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		// After upper-casing, the text must match one of two resource strings; anything else
		// throws, and a null value throws on ToUpper.
		string text = value.ToUpper();
		if (text == ResourceStrings.DecodeString("", 62333))
		{
			buffer.Add(4);
			buffer.Add(1);
		}
		else
		{
			if (!(text == ResourceStrings.DecodeString("", 58249)))
			{
				throw new SpreadsheetException(ResourceStrings.DecodeString("", 60198));
			}
			buffer.Add(4);
			buffer.Add(0);
		}
		buffer.AddRange(new byte[7]);
		return buffer.ToArray();
	}

	internal static byte[] EncodeError(string value)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		byte code = ColorIndexCodes.ParseColorIndex(value);
		// A result of 255 means the text was not recognized, so no record is written.
		if (code == 255)
		{
			throw new SpreadsheetException(ResourceStrings.DecodeString("", 60510));
		}
		buffer.Add(16);
		buffer.Add(code);
		buffer.AddRange(new byte[7]);
		return buffer.ToArray();
	}
}
