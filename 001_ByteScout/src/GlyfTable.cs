/*
 * Keeps the raw glyph outline bytes and slices them using an offset list supplied at construction,
 * where entries i and i+1 bound glyph i. Read copies the table bytes, which must happen before
 * either other method is used. GetComponentGlyphs inspects one glyph to list the glyphs it refers
 * to, and ToBytes concatenates the slices for a chosen list of glyphs.
 */
using System;
using System.Collections.Generic;
using System.IO;

class GlyfTable : Section
{
    private byte[] glyphData;

    public GlyfTable(List<uint> locations)
    {
        this.locations = locations;
    }

    /// <summary>
    /// Returns the glyph itself followed by its direct components; components of components are not
    /// followed. It returns null when the index has no following offset. Empty or out-of-range
    /// slices are treated as simple glyphs.
    /// </summary>
    public ushort[] GetComponentGlyphs(int glyphIndex)
    {
        if (glyphIndex >= this.locations.Count - 1)
        {
            return null;
        }
        uint start = this.locations[glyphIndex];
        uint end = this.locations[glyphIndex + 1];
        if (start == end)
        {
            return new ushort[]
            {
                (ushort)glyphIndex
            };
        }
        uint size = this.locations[glyphIndex + 1] - this.locations[glyphIndex];
        if ((int)size <= 0 || end > (uint)this.glyphData.Length || start > end)
        {
            return new ushort[]
            {
                (ushort)glyphIndex
            };
        }
        ByteScanner scanner = new ByteScanner(this.glyphData) { Cursor = (int)this.locations[glyphIndex] };
        // A negative contour count marks a composite glyph; zero or more means a simple glyph with
        // no components.
        if ((short)scanner.ReadUInt16() >= 0)
        {
            return new ushort[]
            {
                (ushort)glyphIndex
            };
        }
        List<ushort> glyphs = new List<ushort>();
        glyphs.Add((ushort)glyphIndex);
        // Skips the four 16-bit bounding-box values that follow the contour count.
        scanner.Cursor += 8;
        ushort flags;
        do
        {
            flags = (ushort)scanner.ReadUInt16();
            ushort component = (ushort)scanner.ReadUInt16();
            glyphs.Add(component);
            if ((flags & ArgsAreWords) != 0)
            {
                scanner.Cursor += 4;
            }
            else
            {
                scanner.Cursor += 2;
            }
            if ((flags & WeHaveAScale) != 0)
            {
                scanner.Cursor += 2;
            }
            else if ((flags & XAndYScale) != 0)
            {
                scanner.Cursor += 4;
            }
            else if ((flags & TwoByTwo) != 0)
            {
                scanner.Cursor += 8;
            }
        }
        while ((flags & 32) != 0 && scanner.Cursor + 4L <= end);
        return glyphs.ToArray();
    }

    public override void Read(ByteScanner scanner, int offset, int length)
    {
        if (length < 0 || offset <= 0 || offset >= scanner.Length)
        {
            throw new FontFormatException();
        }
        this.glyphData = new byte[length];
        scanner.Cursor = offset;
        if (scanner.ReadBytes(this.glyphData) < 0)
        {
            throw new FontFormatException();
        }
    }

    /// <summary>
    /// Writes slices in the order given and stops at the first index that has no following offset.
    /// With offsets [0,10,10,30] and glyphs [0,1,2], it writes bytes 0-9 and then 10-29, 30 bytes
    /// in all; glyph 1 is empty and adds nothing.
    /// </summary>
    public override byte[] ToBytes(ushort[] glyphs)
    {
        MemoryStream memoryStream = new MemoryStream();
        for (int i = 0; i < glyphs.Length; i++)
        {
            int glyph = glyphs[i];
            if (glyph + 1 >= this.locations.Count)
            {
                break;
            }
            uint size = this.locations[glyph + 1] - this.locations[glyph];
            int byteCount = (int)size;
            if (byteCount > 0 && this.locations[glyph] + byteCount <= glyphData.Length)
            {
                memoryStream.Write(this.glyphData, (int)this.locations[glyph], byteCount);
            }
        }
        byte[] array = new byte[memoryStream.Length];
        memoryStream.Position = 0L;
        memoryStream.Read(array, 0, array.Length);
        return array;
    }

    /// <summary>
    /// Composite component flag bits, used to work out how many argument and transform bytes to
    /// skip.
    /// </summary>
    private const int ArgsAreWords = 1;

    private const int WeHaveAScale = 8;

    private const int XAndYScale = 64;

    private const int TwoByTwo = 128;

    private readonly List<uint> locations;
}
