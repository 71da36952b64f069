/*
 * Builds the fixed-size binary property records for a drawing object from chart image, shape and
 * series settings. Each record class derives from DataRecord and, in its constructor, replaces the
 * data array with a two-byte header followed by a 32-bit value taken from one setting. Records
 * that carry text also fill a separate tail. DataRecord splits the header into an index and two
 * flag bits and exposes the 32-bit slot as Length, while ColorEncoder packs colors and fractions
 * into that slot. ToBytes returns only the header bytes, so the tail has to be fetched through
 * GetTail and written after them.
 */
using System;
using System.Drawing;
using System.Text;

internal class ColorEncoder
{
    /// <summary>
    /// Packs a color into the 4-byte value slot. A palette hit stores the index in byte 0 and 8 in
    /// byte 3; otherwise bytes 0 to 2 hold R, G and B and byte 3 stays 0, so byte 3 is 8 only for
    /// the palette form.
    /// </summary>
    public static byte[] ColorToBytes(Color color)
    {
        byte[] result = new byte[4];
        int index = PaletteColors.SystemColorIndex(color);
        if (index > -1)
        {
            result[0] = (byte)index;
            result[3] = 8;
        }
        else
        {
            result[0] = color.R;
            result[1] = color.G;
            result[2] = color.B;
        }
        return result;
    }
    /// <summary>
    /// Encodes a value in [0, 1] as two halves: byte 1 is 1 up to 0.5 and 2 above it, and byte 2
    /// scales the distance to the nearer end onto 0 to 255. For 0.25 this gives byte 1 = 1 and byte
    /// 2 = (byte)127.5 = 127, for 0.75 it gives byte 1 = 2 and byte 2 = (byte)(255 * 0.25 * 2) =
    /// 127, for 0.5 it gives 255, and both 0 and 1 give 0.
    /// </summary>
    public static byte[] FractionToBytes(double value)
    {
        // Out-of-range input throws before anything is built, so FillColorRecord fails for a
        // ShadeCenter shape whose Spacing lies outside [0, 1].
        if (value < 0.0 || value > 1.0)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 62246));
        }
        byte[] result = new byte[4];
        result[3] = 16;
        result[0] = 240;
        if (value > 0.5)
        {
            result[1] = 2;
            // The cast truncates rather than rounds.
            result[2] = (byte)(255.0 * (1.0 - value) * 2.0);
        }
        else
        {
            result[1] = 1;
            result[2] = (byte)(255.0 * value * 2.0);
        }
        return result;
    }
}
/// <summary>
/// Holds one record as bytes read from offset: the first 16 bits carry the index in the low 14 bits
/// and two flags in bits 14 and 15, and the next 32 bits hold the value. Every subclass here leaves
/// offset at 0 and assigns its own data array, so the 6-byte array from the parameterless
/// constructor is always overwritten.
/// </summary>
internal class DataRecord
{
    protected byte[] data;
    /// <summary>
    /// Variable-length bytes that follow the header; it stays null unless a text record fills it.
    /// </summary>
    protected byte[] tail;
    /// <summary>
    /// Start of this record inside data; the accessors use it but ToBytes does not.
    /// </summary>
    protected uint offset;
    public DataRecord()
    {
        data = new byte[6];
    }
    /// <summary>
    /// Keeps the caller's array itself, so the accessors read and Length writes the record in
    /// place, starting at offset.
    /// </summary>
    public DataRecord(byte[] data, uint offset)
    {
        this.data = data;
        this.offset = offset;
    }
    /// <summary>
    /// The header {5, 193} reads as 0xC105 through BitConverter on a little-endian machine. Masking
    /// with 0x3FFF gives index 0x105 = 261, and both flag bits are set.
    /// </summary>
    public ushort Index =>
        (ushort)(BitConverter.ToUInt16(data, (int)offset) & 16383);
    public bool IsCompressed =>
         (BitConverter.ToUInt16(data, (int)offset) & 16384) == 16384;
    public bool IsHidden =>
         (BitConverter.ToUInt16(data, (int)offset) & 32768) == 32768;
    /// <summary>
    /// The 32-bit slot at bytes 2 to 5. In the text records it holds the size of the tail; in the
    /// others the encoded setting is written there directly.
    /// </summary>
    public int Length
    {
        get
        {
            return BitConverter.ToInt32(data, (int)offset + 2);
        }
        set
        {
            Array.Copy(BitConverter.GetBytes(value), 0, data, (int)offset + 2, 4);
        }
    }
    /// <summary>
    /// Copies the whole data array, ignoring offset and leaving out the tail.
    /// </summary>
    public byte[] ToBytes()
    {
        ByteBuffer2 buffer = new ByteBuffer2();
        buffer.AddRange(data);
        return buffer.ToArray();
    }
    /// <summary>
    /// Returns the stored array itself, or null when no tail was set.
    /// </summary>
    public byte[] GetTail()
    {
        return tail;
    }
}
internal class PercentRecord2 : DataRecord
{
    public PercentRecord2(double value)
    {
        data = new byte[]
        {
            4,
            0,
            0,
            0,
            0,
            0
        };
        // Overwrites bytes 2 to 5 with the encoded value and leaves the header intact.
        FixedPointConverter.WriteFixedPoint(data, 2, value);
    }
}
internal class RatioRecord2 : DataRecord
{
    /// <summary>
    /// Uses the same layout as PercentRecord2. The header {0, 1} reads as index 256, and the next
    /// three classes use 257, 258 and 259.
    /// </summary>
    public RatioRecord2(double value)
    {
        data = new byte[]
        {
            0,
            1,
            0,
            0,
            0,
            0
        };
        FixedPointConverter.WriteFixedPoint(data, 2, value);
    }
}
internal class ShiftRecord : DataRecord
{
    public ShiftRecord(double value)
    {
        data = new byte[]
        {
            1,
            1,
            0,
            0,
            0,
            0
        };
        FixedPointConverter.WriteFixedPoint(data, 2, value);
    }
}
internal class ShiftTwoRecord : DataRecord
{
    public ShiftTwoRecord(double value)
    {
        data = new byte[]
        {
            2,
            1,
            0,
            0,
            0,
            0
        };
        FixedPointConverter.WriteFixedPoint(data, 2, value);
    }
}
internal class ScaleRecord2 : DataRecord
{
    public ScaleRecord2(double value)
    {
        data = new byte[]
        {
            3,
            1,
            0,
            0,
            0,
            0
        };
        FixedPointConverter.WriteFixedPoint(data, 2, value);
    }
}
internal class WidthRecord : DataRecord
{
    public WidthRecord(double value)
    {
        data = new byte[]
        {
            8,
            1,
            0,
            0,
            0,
            0
        };
        uint encoded;
        // Exactly 1.0 takes a fixed maximum, because the next branch would divide by zero.
        if (a_IsOne(value))
        {
            encoded = 2147483647u;
        }
        else if (value > 0.5)
        {
            // Above 0.5 the value grows as 1 / (1 - value): 0.75 gives 32768 / 0.25 = 131072.
            encoded = (uint)Math.Round(32768.0 / (1.0 - value));
        }
        else
        {
            // At or below 0.5 the value is linear: 0.25 gives 32768, and 0.5 gives 65536, the same
            // result the other branch would give there, so the two pieces meet.
            encoded = (uint)Math.Round(131072.0 * value);
        }
        BitConverter.GetBytes(encoded).CopyTo(data, 2);
    }
    private static bool a_IsOne(double value)
    {
        return value == 1.0;
    }
}
internal class OffsetRecord4 : DataRecord
{
    public OffsetRecord4(double value)
    {
        data = new byte[]
        {
            9,
            1,
            0,
            0,
            0,
            0
        };
        // Centres the value on 0.5 and scales it by 65536: 0.5 gives 0, 0 gives -32768 and 1 gives
        // 32768. Negative results are stored in two's complement.
        BitConverter.GetBytes((int)Math.Round(65536.0 * (value - 0.5))).CopyTo(data, 2);
    }
}
internal class LineStyleRecord : DataRecord
{
    public LineStyleRecord(ChartImage image)
    {
        data = new byte[]
        {
            63,
            1,
            0,
            0,
            0,
            0
        };
        // Bytes 2-3 and 4-5 get separate 16-bit words for each style: BlackAndWhite gets 6 and 6,
        // Grayscale 4 and 6, Custom 0 and 6, and Washout 0 and 2. Automatic, or any other style,
        // leaves both words 0.
        switch (image.LineStyle)
        {
            case Density.BlackAndWhite:
                BitConverter.GetBytes((ushort)6).CopyTo(data, 2);
                BitConverter.GetBytes((ushort)6).CopyTo(data, 4);
                break;
            case Density.Grayscale:
                BitConverter.GetBytes((ushort)4).CopyTo(data, 2);
                BitConverter.GetBytes((ushort)6).CopyTo(data, 4);
                break;
            case Density.Custom:
                BitConverter.GetBytes((ushort)6).CopyTo(data, 4);
                break;
            case Density.Washout:
                BitConverter.GetBytes((ushort)2).CopyTo(data, 4);
                break;
        }
    }
}
internal class PatternRecord : DataRecord
{
    public PatternRecord()
    {
        data = new byte[]
        {
            127,
            0,
            128,
            0,
            128,
            0
        };
    }
    /// <summary>
    /// Bytes 4-5 always get 128, while bytes 2-3 get 128 only when the image is movable, so the
    /// parameterless form matches a movable image.
    /// </summary>
    public PatternRecord(ChartImage image)
    {
        data = new byte[]
        {
            127,
            0,
            0,
            0,
            0,
            0
        };
        if (image.IsMovable)
        {
            BitConverter.GetBytes((ushort)128).CopyTo(data, 2);
        }
        BitConverter.GetBytes((ushort)128).CopyTo(data, 4);
    }
    public PatternRecord(ChartModel model)
    {
        data = new byte[]
        {
            127,
            0,
            4,
            1,
            4,
            1
        };
    }
}
internal class DefaultPatternRecord : DataRecord
{
    public DefaultPatternRecord()
    {
        data = new byte[]
        {
            191,
            0,
            8,
            0,
            8,
            0
        };
    }
}
internal class IdRecord4 : DataRecord
{
    /// <summary>
    /// The header {4, 65} reads as 0x4104, which is index 260 with only bit 14 set. The 32-bit id
    /// then replaces bytes 2 to 5.
    /// </summary>
    public IdRecord4(uint id)
    {
        data = new byte[]
        {
            4,
            65,
            1,
            0,
            0,
            0
        };
        BitConverter.GetBytes(id).CopyTo(data, 2);
    }
}
internal class TextRecord3 : DataRecord
{
    public TextRecord3(string text)
    {
        data = new byte[]
        {
            5,
            193,
            0,
            0,
            0,
            0
        };
        // The slot counts bytes, not characters: UTF-16 gives two bytes per character plus a
        // two-byte terminator, so "Pic" gives 8. A null text throws here.
        Length = text.Length * 2 + 2;
        ByteBuffer2 buffer = new ByteBuffer2();
        buffer.AddRange(Encoding.Unicode.GetBytes(text));
        // Appends the two zero bytes that the +2 in Length accounts for.
        buffer.AddRange(new byte[2]);
        tail = buffer.ToArray();
    }
}
internal class FlagRecord4 : DataRecord
{
    public FlagRecord4()
    {
        data = new byte[]
        {
            6,
            1,
            2,
            0,
            0,
            0
        };
    }
}
internal class TypeRecord : DataRecord
{
    public TypeRecord(Layer type)
    {
        data = new byte[]
        {
            128,
            1,
            0,
            0,
            0,
            0
        };
        // Keeps only the low byte of the enum value, zero-extended to 32 bits; FontRecord and
        // AlignRecord store their enums the same way.
        BitConverter.GetBytes((uint)((byte)type)).CopyTo(data, 2);
    }
}
internal class ColorRecord : DataRecord
{
    /// <summary>
    /// The default value bytes 78, 0, 0, 8 match the palette form that ColorToBytes produces for
    /// index 78.
    /// </summary>
    public ColorRecord()
    {
        data = new byte[]
        {
            129,
            1,
            78,
            0,
            0,
            8
        };
    }
    public ColorRecord(Shape2 shape)
    {
        data = new byte[]
        {
            129,
            1,
            0,
            0,
            0,
            0
        };
        // The four bytes from ColorToBytes fill the whole value slot.
        ColorEncoder.ColorToBytes(shape.FillColor).CopyTo(data, 2);
    }
}
internal class TransparencyRecord : DataRecord
{
    public TransparencyRecord(Shape2 shape)
    {
        data = new byte[]
        {
            130,
            1,
            0,
            0,
            0,
            0
        };
        // Stores the complement of opacity, so an Opacity2 of 0.8 is written as about 0.2.
        FixedPointConverter.WriteFixedPoint(data, 2, 1.0 - shape.Opacity2);
    }
}
internal class FillColorRecord : DataRecord
{
    public FillColorRecord()
    {
        // The default value bytes are the palette form for index 77.
        data = new byte[]
        {
            131,
            1,
            77,
            0,
            0,
            8
        };
    }
    public FillColorRecord(Shape2 shape)
    {
        data = new byte[]
        {
            131,
            1,
            0,
            0,
            0,
            0
        };
        // ShadeCenter shapes reuse this slot for Spacing encoded by FractionToBytes; every other
        // shape type stores BorderColor.
        if (shape.ShapeType == Layer.ShadeCenter)
        {
            ColorEncoder.FractionToBytes(shape.Spacing).CopyTo(data, 2);
            return;
        }
        ColorEncoder.ColorToBytes(shape.BorderColor).CopyTo(data, 2);
    }
}
internal class WeightRecord : DataRecord
{
    public WeightRecord(Shape2 shape)
    {
        data = new byte[]
        {
            139,
            1,
            0,
            0,
            0,
            0
        };
        FixedPointConverter.WriteFixedPoint(data, 2, shape.Angle);
    }
}
internal class AngleRecord : DataRecord
{
    public AngleRecord(Shape2 shape)
    {
        data = new byte[]
        {
            140,
            1,
            0,
            0,
            0,
            0
        };
        BitConverter.GetBytes(shape.Offset).CopyTo(data, 2);
    }
}
internal class LegendRecord : DataRecord
{
    public LegendRecord(Shape2 shape)
    {
        data = new byte[]
        {
            141,
            1,
            0,
            0,
            0,
            0
        };
        // Maps ShadeCenter to 65536, ShadeShape to 32768 and every other type to 0. LabelRecord,
        // MarkerRecord3 and GridRecord repeat this mapping with 142, 143 and 144 as their first
        // header byte instead of 141.
        if (shape.ShapeType == Layer.ShadeCenter)
        {
            BitConverter.GetBytes(65536).CopyTo(data, 2);
            return;
        }
        if (shape.ShapeType == Layer.ShadeShape)
        {
            BitConverter.GetBytes(32768).CopyTo(data, 2);
            return;
        }
        BitConverter.GetBytes(0).CopyTo(data, 2);
    }
}
internal class LabelRecord : DataRecord
{
    public LabelRecord(Shape2 shape)
    {
        data = new byte[]
        {
            142,
            1,
            0,
            0,
            0,
            0
        };
        if (shape.ShapeType == Layer.ShadeCenter)
        {
            BitConverter.GetBytes(65536).CopyTo(data, 2);
            return;
        }
        if (shape.ShapeType == Layer.ShadeShape)
        {
            BitConverter.GetBytes(32768).CopyTo(data, 2);
            return;
        }
        BitConverter.GetBytes(0).CopyTo(data, 2);
    }
}
internal class MarkerRecord3 : DataRecord
{
    public MarkerRecord3(Shape2 shape)
    {
        data = new byte[]
        {
            143,
            1,
            0,
            0,
            0,
            0
        };
        if (shape.ShapeType == Layer.ShadeCenter)
        {
            BitConverter.GetBytes(65536).CopyTo(data, 2);
            return;
        }
        if (shape.ShapeType == Layer.ShadeShape)
        {
            BitConverter.GetBytes(32768).CopyTo(data, 2);
            return;
        }
        BitConverter.GetBytes(0).CopyTo(data, 2);
    }
}
internal class GridRecord : DataRecord
{
    public GridRecord(Shape2 shape)
    {
        data = new byte[]
        {
            144,
            1,
            0,
            0,
            0,
            0
        };
        if (shape.ShapeType == Layer.ShadeCenter)
        {
            BitConverter.GetBytes(65536).CopyTo(data, 2);
            return;
        }
        if (shape.ShapeType == Layer.ShadeShape)
        {
            BitConverter.GetBytes(32768).CopyTo(data, 2);
            return;
        }
        BitConverter.GetBytes(0).CopyTo(data, 2);
    }
}
internal class AxisRecord : DataRecord
{
    public AxisRecord(Shape2 shape)
    {
        data = new byte[]
        {
            156,
            1,
            0,
            0,
            0,
            0
        };
        // Only an alignment of Weight22.LineFillType writes a non-zero value.
        if (shape.Alignment == Weight22.LineFillType)
        {
            BitConverter.GetBytes(1073741835).CopyTo(data, 2);
            return;
        }
        BitConverter.GetBytes(0).CopyTo(data, 2);
    }
}
internal class PlotRecord : DataRecord
{
    public PlotRecord()
    {
        data = new byte[]
        {
            191,
            1,
            0,
            0,
            0,
            0
        };
        BitConverter.GetBytes(1048576).CopyTo(data, 2);
    }
    public PlotRecord(Layer type)
    {
        data = new byte[]
        {
            191,
            1,
            0,
            0,
            0,
            0
        };
        // Any non-zero Layer value gives one constant and the zero value another; the
        // parameterless constructor uses a third.
        if (type != 0)
        {
            BitConverter.GetBytes(1310740).CopyTo(data, 2);
            return;
        }
        BitConverter.GetBytes(1048592).CopyTo(data, 2);
    }
}
internal class BorderColorRecord : DataRecord
{
    public BorderColorRecord(Color color)
    {
        data = new byte[]
        {
            192,
            1,
            0,
            0,
            0,
            0
        };
        // Always uses the palette form, taking the nearest palette entry instead of falling back
        // to RGB as ColorToBytes does, with 8 in the last byte.
        byte index = PaletteColors.NearestPaletteIndex(color);
        data[2] = index;
        data[5] = 8;
    }
}
internal class SizeRecord2 : DataRecord
{
    public SizeRecord2(SeriesFormat format)
    {
        data = new byte[]
        {
            203,
            1,
            0,
            0,
            0,
            0
        };
        // Scales Width2 by 12700 and truncates toward zero: 0.75 gives 9525.
        BitConverter.GetBytes((int)(format.Width2 * 12700.0)).CopyTo(data, 2);
    }
}
internal class FontRecord : DataRecord
{
    public FontRecord(SeriesFormat format)
    {
        data = new byte[]
        {
            205,
            1,
            0,
            0,
            0,
            0
        };
        BitConverter.GetBytes((uint)((byte)format.Placement)).CopyTo(data, 2);
    }
}
internal class AlignRecord : DataRecord
{
    public AlignRecord(SeriesFormat format)
    {
        data = new byte[]
        {
            206,
            1,
            0,
            0,
            0,
            0
        };
        BitConverter.GetBytes((uint)((byte)format.Style)).CopyTo(data, 2);
    }
}
internal class FrameRecord : DataRecord
{
    public FrameRecord()
    {
        data = new byte[]
        {
            255,
            1,
            0,
            0,
            0,
            0
        };
        BitConverter.GetBytes(524296u).CopyTo(data, 2);
    }
    public FrameRecord(Shape2 shape)
    {
        data = new byte[]
        {
            255,
            1,
            0,
            0,
            0,
            0
        };
        BitConverter.GetBytes(524288u).CopyTo(data, 2);
    }
}
internal class EndRecord : DataRecord
{
    public EndRecord()
    {
        // Fixed record with the header {63, 2}, which is index 575, followed by the 16-bit words 0
        // and 2.
        data = new byte[]
        {
            63,
            2,
            0,
            0,
            2,
            0
        };
    }
}
internal class ScrollRecord : DataRecord
{
    public ScrollRecord()
    {
        data = new byte[]
        {
            63,
            3,
            16,
            0,
            16,
            0
        };
    }
    public ScrollRecord(ChartImage image)
    {
        data = new byte[]
        {
            63,
            3,
            0,
            0,
            0,
            0
        };
        // Bytes 4-5 always get 16. Bytes 2-3 get 16 only when the last ScaleHeight or ScaleWidth
        // call scaled from the image's own size, which is also ChartImage's initial state.
        if (image.scaledFromOriginal)
        {
            BitConverter.GetBytes((ushort)16).CopyTo(data, 2);
        }
        BitConverter.GetBytes((ushort)16).CopyTo(data, 4);
    }
}
internal class LabelTextRecord : DataRecord
{
    public LabelTextRecord(string text)
    {
        data = new byte[]
        {
            129,
            195,
            0,
            0,
            0,
            0
        };
        // Here Length is the character count and no terminator is added, so the tail is twice
        // Length bytes: "Pic" gives Length 3 and a 6-byte tail.
        Length = text.Length;
        tail = Encoding.Unicode.GetBytes(text);
    }
}
