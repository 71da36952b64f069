/*
 * Holds a list of glyph locations in short form (format 0, stored halved) or long form (format 1).
 * ToBytes rebuilds the list so that glyphs missing from a given id list get zero length.
 */
using System;
using System.Collections.Generic;
using System.IO;

class OffsetTable2 : Section
{
	private int format;
	private int glyphCount;
	public List<uint> Offsets
	{
		get
		{
			return offsets;
		}
	}
	private readonly List<uint> offsets = new List<uint>();
	public OffsetTable2(int format, int glyphCount)
	{
		this.format = format;
		this.glyphCount = glyphCount;
	}
	public override void Read(ByteScanner scanner, int offset, int length)
	{
		if (length < 0 || offset <= 0 || offset >= scanner.Length)
		{
			throw new FontFormatException();
		}
		int entrySize = format == 0 ? 2 : 4;
		// glyphCount + 1 entries must fit after offset; any other format reads nothing and leaves
		// Offsets empty.
		if ((format == 0 || format == 1) && (glyphCount < 0 || (glyphCount + 1L) * entrySize > (long)scanner.Length - offset))
		{
			throw new FontFormatException();
		}
		scanner.Cursor = offset;
		switch (format)
		{
			case 0:
				for (int i = 0; i <= glyphCount; i++)
				{
					offsets.Add((uint)(scanner.ReadUInt16() * 2));
				}
				break;
			case 1:
				for (int i = 0; i <= glyphCount; i++)
				{
					offsets.Add((uint)scanner.ReadUInt32());
				}
				break;
		}
	}
	public override byte[] ToBytes(ushort[] glyphIds)
	{
		MemoryStream stream = new MemoryStream();
		uint current = 0;
		int lastGlyph = glyphIds[glyphIds.Length - 1];
		int next = 0;
		for (int i = 0; i <= lastGlyph; i++)
		{
			if (i >= offsets.Count)
			{
				break;
			}
			WriteOffset(current, stream);
			// glyphIds must be ascending; e.g. offsets {0,10,30,60} with ids {0,2} give
			// {0,10,10,40}, so glyph 1 shrinks to zero length.
			if (i == glyphIds[next])
			{
				current += offsets[i + 1] - offsets[i];
				next++;
			}
		}
		WriteOffset(current, stream);
		byte[] result = new byte[stream.Length];
		stream.Position = 0L;
		stream.Read(result, 0, result.Length);
		return result;
	}
	private void WriteOffset(uint value, MemoryStream stream)
	{
		if (format == 0)
		{
			// Format 0 stores half the value, so an odd offset loses its low bit.
			stream.Write(ByteConverter.ToUInt16Bytes((ushort)(value / 2u)), 0, 2);
			return;
		}
		stream.Write(ByteConverter.ToUInt32Bytes(value), 0, 4);
	}
}
