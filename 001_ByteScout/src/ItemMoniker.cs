/*
 * Parses and writes one binary record holding a zero-terminated ANSI file name and an optional
 * UTF-16 title section. ToBytes writes the layout that the byte-array constructor reads, and
 * PayloadOffset ends as the count of bytes parsed from the start offset.
 */
using System;
using System.Text;
using System.Security.Cryptography;

internal class ItemMoniker
{
	internal uint PayloadOffset;
	internal ushort VersionNeeded;
	internal uint NameLength;
	internal string FileName;
	internal ushort ModifiedTime;
	internal ushort ModifiedDate;
	internal uint CompressedSize;
	internal uint ExtraLength;
	internal ushort ExtraFlags;
	internal string Title;

	/// <summary>
	/// Offsets are from b: NameLength sits at 2 and counts a terminator that is dropped from
	/// FileName. CompressedSize sits at 30 + NameLength, and the fixed part ends at 34 +
	/// NameLength.
	/// </summary>
	internal ItemMoniker(byte[] a, int b)
	{
		VersionNeeded = BitConverter.ToUInt16(a, b);
		NameLength = BitConverter.ToUInt32(a, b + 2);
		ByteBuffer2 buffer = new ByteBuffer2();
		for (int d = b + 6; d < b + 6 + NameLength; d++)
		{
			buffer.Add(a[d]);
		}
		FileName = Encoding.Default.GetString(buffer.ToArray(), 0, buffer.Length - 1);
		ModifiedTime = BitConverter.ToUInt16(a, (int)(b + 6 + NameLength));
		ModifiedDate = BitConverter.ToUInt16(a, (int)(b + 8 + NameLength));
		CompressedSize = BitConverter.ToUInt32(a, (int)(b + NameLength + 30L));
		PayloadOffset = NameLength + 34u;
		if (CompressedSize > 0u)
		{
			ExtraLength = BitConverter.ToUInt32(a, (int)(b + PayloadOffset));
			PayloadOffset += 4u;
			ExtraFlags = BitConverter.ToUInt16(a, (int)(b + PayloadOffset));
			PayloadOffset += 2u;
			buffer = new ByteBuffer2();
			for (int f = (int)(b + PayloadOffset); f < b + PayloadOffset + ExtraLength; f++)
			{
				buffer.Add(a[f]);
			}
			Title = Encoding.Unicode.GetString(buffer.ToArray(), 0, buffer.Length);
			PayloadOffset += ExtraLength;
		}
	}

	/// <summary>
	/// Title is set only when the string changes on a round trip through Encoding.Default.
	/// </summary>
	internal ItemMoniker(string a)
	{
		Encoding b = Encoding.Default;
		byte[] c = b.GetBytes(a);
		FileName = b.GetString(c, 0, c.Length);
		if (FileName != a)
		{
			Title = a;
		}
	}

	internal byte[] ToBytes()
	{
		ByteBuffer2 a = new ByteBuffer2();
		a.AddRange(BitConverter.GetBytes((ushort)0));
		a.AddRange(BitConverter.GetBytes((uint)(FileName.Length + 1)));
		a.AddRange(Encoding.Default.GetBytes(FileName));
		a.Add(0);
		a.AddRange(BitConverter.GetBytes((ushort)65535));
		a.AddRange(BitConverter.GetBytes((ushort)57005));
		a.AddRange(BitConverter.GetBytes(0ul));
		a.AddRange(BitConverter.GetBytes(0ul));
		a.AddRange(BitConverter.GetBytes(0u));
		// The 24 bytes after the terminator put this value at 30 + NameLength, where the parser
		// reads CompressedSize. A Title of "ab" writes 10, then 4, then 3, then 4 bytes.
		if (Title != null & Title != string.Empty)
		{
			a.AddRange(BitConverter.GetBytes((uint)(Title.Length * 2 + 6)));
			a.AddRange(BitConverter.GetBytes((uint)(Title.Length * 2)));
			a.AddRange(BitConverter.GetBytes((ushort)3));
			a.AddRange(Encoding.Unicode.GetBytes(Title));
		}
		else
		{
			a.AddRange(BitConverter.GetBytes(0u));
		}
		return a.ToArray();
	}
}
