using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Maps a contiguous code range starting at firstCode to glyph ids stored one per code. ReadHeader
/// fills the list after the base header, LookupGlyph indexes into it, and Build writes such a range
/// for a font's characters.
/// </summary>
class TrimmedArraySubtable : CmapSubtableHeader
{
    private ushort firstCode;

    private ushort entryCount;

    public override void ReadHeader(ByteScanner scanner)
    {
        base.ReadHeader(scanner);
        this.firstCode = (ushort)scanner.ReadUInt16();
        this.entryCount = (ushort)scanner.ReadUInt16();
        for (int i = 0; i < entryCount; i++)
        {
            this.glyphIds.Add((ushort)scanner.ReadUInt16());
        }
    }

    public static byte[] Build(FontFile font)
    {
        MemoryStream memoryStream = new MemoryStream();
        List<char> chars = font.CharacterList;
        chars.Sort();
        // The range spans the lowest to the highest character, with 0 written for gaps, so chars
        // 65 and 67 give firstCode 65, count 3 and entries g(65), 0, g(67). An empty character
        // list makes chars[0] throw.
        ushort first = chars[0];
        ushort count = (ushort)(chars[chars.Count - 1] - chars[0] + 1);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(first), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(count), 0, 2);
        ushort next = 0;
        for (int i = 0; i < count; i++)
        {
            if (i + first == chars[next])
            {
                memoryStream.Write(ByteConverter.ToUInt16Bytes(font.GetGlyphIndex(chars[next])), 0, 2);
                next += 1;
            }
            else
            {
                memoryStream.Write(ByteConverter.ToUInt16Bytes(0), 0, 2);
            }
        }
        byte[] array = new byte[memoryStream.Length];
        memoryStream.Position = 0L;
        memoryStream.Read(array, 0, array.Length);
        return array;
    }

    public override ushort LookupGlyph(ushort code)
    {
        ushort index = this.GetIndex(code);
        if (index >= entryCount)
        {
            return 0;
        }
        return this.glyphIds[index];
    }

    private ushort GetIndex(ushort code)
    {
        if (code >= firstCode)
        {
            return (ushort)(code - firstCode);
        }
        // Codes below firstCode wrap to a large index: firstCode 32 and code 10 give 65513, which
        // LookupGlyph rejects unless entryCount exceeds it.
        return (ushort)(ushort.MaxValue - firstCode + code);
    }

    private List<ushort> glyphIds = new List<ushort>();
}
