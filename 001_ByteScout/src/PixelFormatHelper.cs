/*
 * Provides static helpers for raw bitmap pixel memory: a bit-depth lookup for a System.Drawing
 * Bitmap, pointer-based reads and writes of 1-, 4-, 8-, 16- and 32-bit values, and converters that
 * widen 16-bit RGB formats to 8 bits per channel. GetBitsPerPixel tells a caller which accessor
 * width matches a bitmap's format. Every accessor takes an offset counted in elements of its own
 * width, so sub-byte offsets are pixel indexes rather than byte indexes. None of them check
 * bounds, so the caller must keep each offset inside the memory behind the pointer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Contains helper methods to read\write bitmap data. Class is engineered to be fast.
/// </summary>
internal static class PixelFormatHelper
{
    /// <summary>
    /// Any format not listed here throws an ArgumentException naming the format, with "bmp" as the
    /// parameter name.
    /// </summary>
    public static int GetBitsPerPixel(Bitmap bmp)
    {
        switch (bmp.PixelFormat)
        {
            case PixelFormat.Format1bppIndexed:
                return 1;
            case PixelFormat.Format4bppIndexed:
                return 4;
            case PixelFormat.Format8bppIndexed:
                return 8;

            case PixelFormat.Format24bppRgb:
                return 24;

            case PixelFormat.Format16bppRgb555:
            case PixelFormat.Format16bppRgb565:
            case PixelFormat.Format16bppArgb1555:
            case PixelFormat.Format16bppGrayScale:
                return 16;

            case PixelFormat.Format32bppArgb:
            case PixelFormat.Format32bppPArgb:
            case PixelFormat.Format32bppRgb:
                return 32;

            case PixelFormat.Format48bppRgb:
                return 48;

            case PixelFormat.Format64bppArgb:
            case PixelFormat.Format64bppPArgb:
                return 64;

            default:
                throw new ArgumentException(string.Format("Unknown pixel format {0}", bmp.PixelFormat), "bmp");
        }
    }

    public static unsafe byte ReadBit(byte* bytes, int offset)
    {
        // Bits are packed most significant first. Offset 10 reads byte 1 (10 >> 3) shifted right
        // by 7 - 2 = 5, which is the third bit from the top.
        return (byte)((bytes[offset >> 3] >> (7 - (offset & 0x7))) & 0x1);
    }

    public static unsafe void WriteBit(byte* bytes, int offset, byte value)
    {
        // The target bit is cleared first, so the OR below leaves it equal to the low bit of value
        // whether it was 0 or 1. The other seven bits of the byte are untouched.
        bytes[offset >> 3] &= (byte)~(0x80 >> (offset & 0x7));
        bytes[offset >> 3] |= (byte)((value & 0x1) << (7 - (offset & 0x7)));
    }

    public static unsafe byte ReadNibble(byte* bytes, int offset)
    {
        // Even offsets take the high nibble and odd offsets the low one. Offset 3 reads byte 1
        // shifted by 4 - 4 = 0 and masked to its low four bits.
        return (byte)((bytes[offset >> 1] >> (4 - (4 * (offset & 0x1)))) & 0xF);
    }

    public static unsafe void WriteNibble(byte* bytes, int offset, byte value)
    {
        // 0xF0 shifted by 0 or 4 clears the high or the low nibble. Only the low four bits of
        // value are then written into it.
        bytes[offset >> 1] &= (byte)~(0xF0 >> (4 * (offset & 0x1)));
        bytes[offset >> 1] |= (byte)((value & 0xF) << (4 - (4 * (offset & 0x1))));
    }

    public static unsafe byte ReadByte(byte* bytes, int offset)
    {
        return bytes[offset];
    }

    public static unsafe void WriteByte(byte* bytes, int offset, byte value)
    {
        bytes[offset] = value;
    }

    /// <summary>
    /// The offset indexes ushort elements, so offset n reaches byte 2n from the pointer. The uint
    /// accessors below likewise step four bytes per offset.
    /// </summary>
    public static unsafe ushort ReadUInt16(ushort* ushorts, int offset)
    {
        return ushorts[offset];
    }

    public static unsafe void WriteUInt16(ushort* ushorts, int offset, ushort value)
    {
        ushorts[offset] = value;
    }

    public static unsafe uint ReadUInt32(uint* uints, int offset)
    {
        return uints[offset];
    }

    public static unsafe void WriteUInt32(uint* uints, int offset, uint value)
    {
        uints[offset] = value;
    }

    // Color converters

    public static uint Rgb555ToArgb(uint value)
    {
        var r = (value & 0x7C00) >> 10;
        var g = (value & 0x3E0) >> 5;
        var b = (value & 0x1F);
        // Each 5-bit channel is widened by shifting it left 3 and repeating its top two bits in
        // the low bits, so 31 becomes 248 | 7 = 255 and 0 stays 0. Red lands in the top byte and
        // 0xFF fills the lowest byte.
        return (r << 3 | r >> 2) << 24 |
            (g << 3 | g >> 2) << 16 |
            (b << 3 | b >> 2) << 8 |
            0xFF;
    }

    public static uint Rgb565ToArgb(uint value)
    {
        var r = (value & 0xF800) >> 11;
        var g = (value & 0x7E0) >> 5;
        var b = (value & 0x1F);
        return (r << 3 | r >> 2) << 24 |
            (g << 2 | g >> 4) << 16 |
            (b << 3 | b >> 2) << 8 |
            0xFF;
    }

    public static uint Argb1555ToArgb(uint value)
    {
        // The alpha bit is bit 15, so a is 0 or 1.
        var a = (value & 0x8000) >> 15;
        var r = (value & 0x7C00) >> 10;
        var g = (value & 0x3E0) >> 5;
        var b = (value & 0x1F);
        return (r << 3 | r >> 2) << 24 |
            (g << 3 | g >> 2) << 16 |
            (b << 3 | b >> 2) << 8 |
            (a << 8) - a; // opaque if the alpha bit is set, fully transparent otherwise
    }

    public static uint PackArgb(byte b1, byte b2, byte b3, byte b4)
    {
        // b1 becomes the top byte and b4 the lowest, the same byte order the converters above
        // produce.
        return (uint)(b1 << 24 | b2 << 16 | b3 << 8 | b4);
    }
}
