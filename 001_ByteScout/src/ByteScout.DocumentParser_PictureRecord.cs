/*
 * Holds a picture record in its own byte array and turns its data into an Image. The constructor
 * copies the header and payload out of the shared buffer, so AppendData can grow this array with
 * continuation payloads without touching the source. Picture then either decodes the data directly
 * or, for id 9, first prepends a 14-byte file header built from DataLength.
 */
using System;
using System.Drawing;
using System.IO;

internal class PictureRecord : BiffRecord
{
	public short Id => ReadInt16(0);

	public int DataLength => ReadInt32(4);

	public byte[] Data2 => ReadBytes(8, CheckedDataLength());

	private int CheckedDataLength()
	{
		int length = DataLength;
		// The bound is every byte after the first eight payload bytes, so appended continuation
		// data lets larger lengths pass. A negative length, or one longer than the bytes held,
		// throws.
		if (length < 0 || length > data.Length - offset - 8)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetException();
		}
		return length;
	}

	private byte[] FileHeader
	{
		get
		{
			byte[] header = new byte[14];
			byte[] signature = BitConverter.GetBytes((ushort)19778);
			signature.CopyTo(header, 0);
			// The total size is data plus header; for example, DataLength 1000 gives 1014. Bytes 6
			// to 9 stay zero and bytes 10 to 13 hold 26.
			BitConverter.GetBytes(DataLength + 14).CopyTo(header, 2);
			BitConverter.GetBytes(26).CopyTo(header, 10);
			return header;
		}
	}

	public Image Picture
	{
		get
		{
			short id = Id;
			int bitmapId = 9;
			if (id == bitmapId)
			{
				int length = CheckedDataLength();
				byte[] buffer = new byte[length + 14];
				byte[] bitmap = buffer;
				System.Buffer.BlockCopy(FileHeader, 0, bitmap, 0, 14);
				System.Buffer.BlockCopy(Data2, 0, bitmap, 14, length);
				MemoryStream stream = new MemoryStream(bitmap);
				return Image.FromStream(stream, useEmbeddedColorManagement: false);
			}
			return Image.FromStream(new MemoryStream(Data2));
		}
	}

	internal PictureRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal PictureRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
		// Offset becomes 4 because the copy starts at the four-byte record header rather than at
		// the payload.
		byte[] copy = new byte[PayloadLength + 4];
		System.Array.Copy(data, offset - 4, copy, 0, PayloadLength + 4);
		data = copy;
		offset = 4;
	}

	public void AppendData(EmptyRecord record)
	{
		byte[] payload = new byte[record.PayloadLength];
		System.Array.Copy(record.Data, record.Start + 4, payload, 0, record.PayloadLength);
		ByteBuffer2 combined = new ByteBuffer2();
		combined.AddRange(data);
		combined.AddRange(payload);
		data = combined.ToArray();
	}
}
