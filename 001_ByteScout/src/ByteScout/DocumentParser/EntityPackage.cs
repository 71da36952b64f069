/*
 * Wraps fixed-layout binary records that sit in a byte buffer. Each class reads fields at set body
 * offsets through inherited readers such as ReadUInt16 and ReadDouble. Many classes also have a
 * static builder that returns a standalone array: a two-byte type, a two-byte body length, then
 * the body, in BitConverter's machine byte order. A getter offset n lines up with byte 4 + n of an
 * array built by the same class, so readers and builders have to change together. OrderRecord
 * moves a whole record to and from ExportOptions, and NameRecord and TextRecord2 decode
 * variable-length text; the only state is each instance's buffer.
 */
using System; 
using System.Text; 
using System.Management; 
using System.Drawing; 
using System.Drawing.Imaging; 
using System.Collections.Generic; 
using System.Data; 
using System.Data.OleDb; 
using System.Drawing.Drawing2D; 
using ByteScout.DocumentParser; 
namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Derives from FileInfoRecord rather than BiffRecord. The body holds row, column and a zero
    /// word in its first six bytes, then an 8-byte double that Price reads at body offset 6.
    /// </summary>
    internal class PriceRecord : FileInfoRecord
    {
        /// <summary>
        /// Like the other one-argument constructors in this file, this forwards with start 0, so
        /// the record is read from the start of the given buffer.
        /// </summary>
        internal PriceRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal PriceRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public double Price
        {
            get
            {
                return ReadDouble(6);
            }

        }


        /// <summary>
        /// Builds an 18-byte array with type 515 and body length 14. Example: row 3, column 2,
        /// price 1.5 gives 3 at bytes 4–5, 2 at bytes 6–7, zero at bytes 8–9 and the IEEE-754 bytes
        /// of 1.5 at bytes 10–17, so Price finds it at body offset 6.
        /// </summary>
        public static byte[] CreatePrice(ushort row, ushort column, double price)
        {
            int length = 14;
            // The header's four bytes are added on top of the body length because the length word
            // counts only the body.
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)515).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes(row).CopyTo(record, 4);
            System.BitConverter.GetBytes(column).CopyTo(record, 6);
            System.BitConverter.GetBytes((ushort)0).CopyTo(record, 8);
            System.BitConverter.GetBytes(price).CopyTo(record, 10);
            return record;
        }

    }


    /// <summary>
    /// Declares no fields of its own; only the behaviour inherited from BiffRecord is available.
    /// </summary>
    internal class SessionRecord : BiffRecord
    {
        internal SessionRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal SessionRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


    }


    /// <summary>
    /// Three words at body offsets 0, 2 and 4, exposed as Code, Size and Count.
    /// </summary>
    internal class StatusRecord2 : BiffRecord
    {
        internal StatusRecord2(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal StatusRecord2(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public ushort Code
        {
            get
            {
                return ReadUInt16(0);
            }

        }


        public ushort Size
        {
            get
            {
                return ReadUInt16(2);
            }

        }


        public ushort Count
        {
            get
            {
                return ReadUInt16(4);
            }

        }


        /// <summary>
        /// Writes type 4135 with body length 6: the given code, then zero for Size and Count. A
        /// reader on the result sees Code = code, Size = 0, Count = 0.
        /// </summary>
        public static byte[] CreateStatus(ushort code)
        {
            int length = 6;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)4135).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes(code).CopyTo(record, 4);
            System.BitConverter.GetBytes((ushort)0).CopyTo(record, 6);
            System.BitConverter.GetBytes((ushort)0).CopyTo(record, 8);
            return record;
        }

    }


    internal class ToggleRecord2 : BiffRecord
    {
        internal ToggleRecord2(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal ToggleRecord2(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        /// <summary>
        /// Compares the whole word with 1 rather than testing bit 0, so a stored 3 reads as false
        /// here, while FlagRecord2.IsSet would read the same word as true.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return ReadUInt16(0) == 1;
            }

        }


    }


    /// <summary>
    /// A single double at body offset 0, returned both as stored and converted.
    /// </summary>
    internal class MeasureRecord : BiffRecord
    {
        internal MeasureRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal MeasureRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public double Measure
        {
            get
            {
                return ReadDouble(0);
            }

        }


        /// <summary>
        /// Passes the stored double through SpreadsheetConversions.InchesToPoints on every read;
        /// Measure keeps the number exactly as stored.
        /// </summary>
        public double MeasureValue
        {
            get
            {
                return SpreadsheetConversions.InchesToPoints(Measure);
            }

        }


    }


    /// <summary>
    /// Maps a 34-byte body to ExportOptions in both directions: ReadInto decodes it and Serialize
    /// writes the same layout. A field added to one side has to go in at the matching offset on the
    /// other.
    /// </summary>
    internal class OrderRecord : BiffRecord
    {
        internal OrderRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal OrderRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        /// <summary>
        /// Overwrites only the ExportOptions properties listed below and leaves the others as they
        /// were. A null options throws NullReferenceException at the first assignment, unlike
        /// Serialize, which accepts null.
        /// </summary>
        public void ReadInto(ExportOptions options)
        {
            options.PaperSize = (ColorIndex)Kind;
            options.Zoom = Sequence;
            options.Angle = Level;
            options.LeftOffset = LeftPosition;
            options.TopOffset = TopPosition;
            // Orientation follows bit 1 of the flags word: set gives Portrait, clear gives
            // Landscape.
            options.Orientation = IsLocked ? PageOrientation.Portrait : PageOrientation.Landscape;
            options.IsStandardScale = IsPinned;
            options.IsBold = IsOpenPriceSet;
            options.IsUnderlined = IsReadOnly;
            options.IsFilled = IsSystem;
            options.IsCompressed = IsVisible;
            options.IsShaded = IsExpanded;
            // BorderStyle takes the two-bit Priority value, 0 to 3, from bits 10 and 11 of the
            // flags word.
            options.BorderStyle = (LineStyle3)Priority;
            options.Width = Width;
            options.Height = Height;
            // The padding properties get the values already converted by LowerBound and
            // UpperBound, not the raw stored doubles.
            options.PaddingLeft = LowerBound;
            options.PaddingRight = UpperBound;
            options.LineWeight = Tag;
        }


        /// <summary>
        /// Always returns a 38-byte array with type 161 and body length 34. With options present,
        /// each field goes to its getter offset plus 4. With null options, a fixed default body is
        /// written instead.
        /// </summary>
        public static byte[] Serialize(ExportOptions options)
        {
            byte[] record = new byte[38];
            System.BitConverter.GetBytes((ushort)161).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)34).CopyTo(record, 2);
            if (options != null)
            {
                System.BitConverter.GetBytes((ushort)options.PaperSize).CopyTo(record, 4);
                System.BitConverter.GetBytes(options.Zoom).CopyTo(record, 6);
                System.BitConverter.GetBytes(options.Angle).CopyTo(record, 8);
                System.BitConverter.GetBytes(options.LeftOffset).CopyTo(record, 10);
                System.BitConverter.GetBytes(options.TopOffset).CopyTo(record, 12);
                // StyleFlags is written as one value into the slot that IsLocked, IsPinned and the
                // other flag getters decode bit by bit, so its bits have to use the same masks.
                System.BitConverter.GetBytes(options.StyleFlags).CopyTo(record, 14);
                System.BitConverter.GetBytes(options.Width).CopyTo(record, 16);
                System.BitConverter.GetBytes(options.Height).CopyTo(record, 18);
                // On writing, the padding goes through PointsToInches, while on reading LowerBound
                // and UpperBound apply InchesToPoints to the same slots.
                System.BitConverter.GetBytes((double)SpreadsheetConversions.PointsToInches(options.PaddingLeft)).CopyTo(record, 20);
                System.BitConverter.GetBytes((double)SpreadsheetConversions.PointsToInches(options.PaddingRight)).CopyTo(record, 28);
                System.BitConverter.GetBytes(options.LineWeight).CopyTo(record, 36);
                return record;
            }
            // Default body for null options. The two doubles at bytes 20 and 28 are 0.5, which
            // LowerBoundRaw and UpperBoundRaw would return unchanged.
            System.BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
            System.BitConverter.GetBytes((ushort)18).CopyTo(record, 6);
            System.BitConverter.GetBytes((short)1).CopyTo(record, 8);
            System.BitConverter.GetBytes((ushort)1).CopyTo(record, 10);
            System.BitConverter.GetBytes((ushort)1).CopyTo(record, 12);
            System.BitConverter.GetBytes((ushort)4).CopyTo(record, 14);
            System.BitConverter.GetBytes((ushort)0).CopyTo(record, 16);
            System.BitConverter.GetBytes((ushort)1376).CopyTo(record, 18);
            System.BitConverter.GetBytes(0.5).CopyTo(record, 20);
            System.BitConverter.GetBytes(0.5).CopyTo(record, 28);
            System.BitConverter.GetBytes((ushort)1).CopyTo(record, 36);
            return record;
        }


        public ushort Kind
        {
            get
            {
                return ReadUInt16(0);
            }

        }


        public ushort Sequence
        {
            get
            {
                return ReadUInt16(2);
            }

        }


        public short Level
        {
            get
            {
                return ReadInt16(4);
            }

        }


        public ushort LeftPosition
        {
            get
            {
                return ReadUInt16(6);
            }

        }


        public ushort TopPosition
        {
            get
            {
                return ReadUInt16(8);
            }

        }


        /// <summary>
        /// Flag word at body offset 10. Each public bool tests one bit and Priority takes bits
        /// 10–11. Bit 8 (value 256) and the bits above 11 have no getter.
        /// </summary>
        private ushort Flags
        {
            get
            {
                return ReadUInt16(10);
            }

        }


        public bool IsHidden
        {
            get
            {
                return (Flags & 1) == 1;
            }

        }


        public bool IsLocked
        {
            get
            {
                return (Flags & 2) == 2;
            }

        }


        public bool IsPinned
        {
            get
            {
                return (Flags & 4) == 4;
            }

        }


        public bool IsOpenPriceSet
        {
            get
            {
                return (Flags & 8) == 8;
            }

        }


        public bool IsReadOnly
        {
            get
            {
                return (Flags & 16) == 16;
            }

        }


        public bool IsSystem
        {
            get
            {
                return (Flags & 32) == 32;
            }

        }


        public bool IsDeleted
        {
            get
            {
                return (Flags & 64) == 64;
            }

        }


        public bool IsVisible
        {
            get
            {
                return (Flags & 128) == 128;
            }

        }


        public bool IsExpanded
        {
            get
            {
                return (Flags & 512) == 512;
            }

        }


        public byte Priority
        {
            get
            {
                // Example: a flags word of 0x0C80 gives IsVisible true (bit 7) and Priority =
                // 0x0C00 >> 10 = 3.
                return (byte)((Flags & 3072) >> 10);
            }

        }


        public ushort Width
        {
            get
            {
                return ReadUInt16(12);
            }

        }


        public ushort Height
        {
            get
            {
                return ReadUInt16(14);
            }

        }


        /// <summary>
        /// The stored double at body offset 16; LowerBound is the same value passed through
        /// InchesToPoints.
        /// </summary>
        public double LowerBoundRaw
        {
            get
            {
                return ReadDouble(16);
            }

        }


        /// <summary>
        /// ReadInto uses this converted form, so ExportOptions.PaddingLeft holds the converted
        /// value, not LowerBoundRaw.
        /// </summary>
        public double LowerBound
        {
            get
            {
                return SpreadsheetConversions.InchesToPoints(LowerBoundRaw);
            }

        }


        public double UpperBoundRaw
        {
            get
            {
                return ReadDouble(24);
            }

        }


        /// <summary>
        /// Same conversion as LowerBound, applied to the double at body offset 24.
        /// </summary>
        public double UpperBound
        {
            get
            {
                return SpreadsheetConversions.InchesToPoints(UpperBoundRaw);
            }

        }


        public ushort Tag
        {
            get
            {
                return ReadUInt16(32);
            }

        }


    }


    /// <summary>
    /// The body starts with a signed entry count, followed by 4-byte color entries.
    /// </summary>
    internal class ColorTable : BiffRecord
    {
        internal ColorTable(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal ColorTable(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public short Count
        {
            get
            {
                return ReadInt16(0);
            }

        }


        /// <summary>
        /// Entry index starts at body offset 2 + 4 * index; index 3, for example, reads bytes 14,
        /// 15 and 16 as red, green and blue. The fourth byte of each entry is not read, and
        /// Color.FromArgb with three components gives a fully opaque color.
        /// </summary>
        public System.Drawing.Color GetColor(short index)
        {
            byte red = ReadByte(2 + 4 * index);
            int green = ReadByte(3 + 4 * index);
            int blue = ReadByte(4 + 4 * index);
            return System.Drawing.Color.FromArgb(red, green, blue);
        }

    }


    /// <summary>
    /// Four consecutive words at body offsets 0–6, then a single byte at offset 8 for Kind.
    /// </summary>
    internal class HeaderRecord : BiffRecord
    {
        internal HeaderRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        internal HeaderRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        public ushort FirstWord
        {
            get
            {
                return ReadUInt16(0);
            }

        }


        public ushort SecondWord
        {
            get
            {
                return ReadUInt16(2);
            }

        }


        public ushort ThirdWord
        {
            get
            {
                return ReadUInt16(4);
            }

        }


        public ushort FourthWord
        {
            get
            {
                return ReadUInt16(6);
            }

        }


        public Direction22 Kind
        {
            get
            {
                // The enum cast accepts any byte value, including ones with no named Direction22
                // member.
                return (Direction22)ReadByte(8);
            }

        }


    }


    /// <summary>
    /// A single unsigned word at body offset 0.
    /// </summary>
    internal class TotalRecord : BiffRecord
    {
        internal TotalRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        internal TotalRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        public ushort Total
        {
            get
            {
                return ReadUInt16(0);
            }

        }


    }


    /// <summary>
    /// Two words, then an options word whose bits 0 and 1 drive IsAvailable and IsEnabled.
    /// </summary>
    internal class ListRecord : BiffRecord
    {
        internal ListRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal ListRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public ushort First
        {
            get
            {
                return ReadUInt16(0);
            }

        }


        public ushort Second
        {
            get
            {
                return ReadUInt16(2);
            }

        }


        public bool IsAvailable
        {
            get
            {
                return (Options & 1) == 1;
            }

        }


        public bool IsEnabled
        {
            get
            {
                return (Options & 2) == 2;
            }

        }


        public ushort Options
        {
            get
            {
                return ReadUInt16(4);
            }

        }


        /// <summary>
        /// Writes type 4121 with First = 0, Second = second and Options = 2. A reader on the result
        /// sees IsEnabled true and IsAvailable false.
        /// </summary>
        public static byte[] CreateList(ushort second)
        {
            int length = 6;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)4121).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
            System.BitConverter.GetBytes(second).CopyTo(record, 6);
            System.BitConverter.GetBytes((ushort)2).CopyTo(record, 8);
            return record;
        }

    }


    /// <summary>
    /// A single signed word at body offset 0.
    /// </summary>
    internal class OffsetRecord2 : BiffRecord
    {
        internal OffsetRecord2(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal OffsetRecord2(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public short Offset
        {
            get
            {
                return ReadInt16(0);
            }

        }


        /// <summary>
        /// Type 4107 with a two-byte body. Negative values round-trip: BitConverter writes the
        /// short's two's-complement bytes, and Offset reads them back as signed.
        /// </summary>
        public static byte[] CreateOffset(short value)
        {
            int length = 2;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)4107).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes(value).CopyTo(record, 4);
            return record;
        }

    }


    internal class EmptyRecord2 : BiffRecord
    {
        internal EmptyRecord2(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal EmptyRecord2(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        /// <summary>
        /// Builds only the 4-byte header, type 4149 with length 0; the record has no body to read.
        /// </summary>
        public static byte[] CreateEmpty()
        {
            byte[] record = new byte[4];
            System.BitConverter.GetBytes((ushort)4149).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)0).CopyTo(record, 2);
            return record;
        }

    }


    /// <summary>
    /// Reads its values through FixedPointConverter directly from the data array, not through the
    /// inherited word readers.
    /// </summary>
    internal class PointRecord : BiffRecord
    {
        internal PointRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal PointRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public double X
        {
            get
            {
                return FixedPointConverter.ReadFixedPoint(data, End);
            }

        }


        /// <summary>
        /// Y sits 4 bytes after X, the same spacing CreatePoint uses when it writes x at byte 4 and
        /// y at byte 8.
        /// </summary>
        public double Y
        {
            get
            {
                return FixedPointConverter.ReadFixedPoint(data, End + 4);
            }

        }


        /// <summary>
        /// Type 4196 with an 8-byte body holding two 4-byte fixed-point numbers from
        /// FixedPointConverter.WriteFixedPoint.
        /// </summary>
        public static byte[] CreatePoint(double x, double y)
        {
            int length = 8;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)4196).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            FixedPointConverter.WriteFixedPoint(record, 4, x);
            FixedPointConverter.WriteFixedPoint(record, 8, y);
            return record;
        }

    }


    /// <summary>
    /// Derives from ModifiableRecord and exposes its body as an embedded binary part.
    /// </summary>
    internal class ExtendedRecord : ModifiableRecord
    {
        internal ExtendedRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal ExtendedRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public EmbeddedBinaryPart Payload
        {
            get
            {
                // Returns an empty part when the leading signed word is non-zero and PayloadLength
                // is under 100. Otherwise it copies everything after that word. Example: leading
                // word 0 and PayloadLength 120 yields the 118 bytes from body offset 2; leading
                // word 5 and PayloadLength 40 yields an empty part. A new part is built on every
                // access.
                if (ReadInt16(0) != 0 && PayloadLength < 100)
                {
                    return new EmbeddedBinaryPart();
                }
                // The inherited IsModifiable flag is passed to the part unchanged.
                return new EmbeddedBinaryPart(ReadBytes(2, PayloadLength - 2), base.IsModifiable);
            }

        }


    }


    /// <summary>
    /// Two words, then four signed coordinates, each in its own 4-byte slot at body offsets 4, 8,
    /// 12 and 16. Only the low two bytes of each slot are read.
    /// </summary>
    internal class RectRecord : BiffRecord
    {
        internal RectRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal RectRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public ushort Kind
        {
            get
            {
                return ReadUInt16(0);
            }

        }


        public ushort Length
        {
            get
            {
                return ReadUInt16(2);
            }

        }


        public short Left
        {
            get
            {
                return ReadInt16(4);
            }

        }


        public short Top
        {
            get
            {
                return ReadInt16(8);
            }

        }


        public short Right
        {
            get
            {
                return ReadInt16(12);
            }

        }


        public short Bottom
        {
            get
            {
                return ReadInt16(16);
            }

        }


        /// <summary>
        /// Writes type 4175 with body length 20, and the size argument lands in the slot that
        /// Length reads. The ushort cast keeps each coordinate's bit pattern, so -5 is written as
        /// 0xFFFB and Left reads it back as -5. The upper two bytes of each slot stay zero from
        /// array creation.
        /// </summary>
        public static byte[] CreateRect(ushort kind, ushort size, short left, short top, short right, short bottom)
        {
            int length = 20;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)4175).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes(kind).CopyTo(record, 4);
            System.BitConverter.GetBytes(size).CopyTo(record, 6);
            System.BitConverter.GetBytes((ushort)left).CopyTo(record, 8);
            System.BitConverter.GetBytes((ushort)top).CopyTo(record, 12);
            System.BitConverter.GetBytes((ushort)right).CopyTo(record, 16);
            System.BitConverter.GetBytes((ushort)bottom).CopyTo(record, 20);
            return record;
        }

    }


    internal class FlagRecord2 : BiffRecord
    {
        internal FlagRecord2(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal FlagRecord2(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        /// <summary>
        /// Tests bit 0 only, so any odd word reads as set.
        /// </summary>
        public bool IsSet
        {
            get
            {
                return (ReadUInt16(0) & 1) == 1;
            }

        }


        /// <summary>
        /// Type 43 with a one-word body of 1 for true or 0 for false.
        /// </summary>
        public static byte[] CreateFlag(bool value)
        {
            int length = 2;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)43).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes((ushort)(value ? 1 : 0)).CopyTo(record, 4);
            return record;
        }


        /// <summary>
        /// Patches an existing record in place. position is where the record starts within record,
        /// and + 4 skips its header to reach the low byte of the value word. Only that byte is
        /// written, so the high byte keeps whatever it held.
        /// </summary>
        public static void SetFlag(byte[] record, int position, bool value)
        {
            record[position + 4] = (byte)(value ? 1 : 0);
        }

    }


    internal class SwitchRecord : BiffRecord
    {
        internal SwitchRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal SwitchRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        /// <summary>
        /// Unlike FlagRecord2.IsSet, this needs the whole word to equal 1, so 3 reads as off.
        /// </summary>
        public bool IsOn
        {
            get
            {
                return ReadUInt16(0) == 1;
            }

        }


        /// <summary>
        /// Same layout as CreateFlag, but with type 42.
        /// </summary>
        public static byte[] CreateSwitch(bool value)
        {
            int length = 2;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)42).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes((ushort)(value ? 1 : 0)).CopyTo(record, 4);
            return record;
        }


        /// <summary>
        /// Writes only the low byte of the value word, 4 bytes past where the record starts within
        /// the array.
        /// </summary>
        public static void SetSwitch(byte[] record, int position, bool value)
        {
            record[position + 4] = (byte)(value ? 1 : 0);
        }

    }


    internal class IdRecord2 : BiffRecord
    {
        internal IdRecord2(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal IdRecord2(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public ushort Id
        {
            get
            {
                return ReadUInt16(0);
            }

        }


        /// <summary>
        /// Type 51 with the id as its only word.
        /// </summary>
        public static byte[] CreateId(ushort id)
        {
            int length = 2;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)51).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes(id).CopyTo(record, 4);
            return record;
        }

    }


    internal class StateRecord : BiffRecord
    {
        internal StateRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        internal StateRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        /// <summary>
        /// Returns the whole word, so callers see 0 or 1 for records built by CreateState, and any
        /// other stored value unchanged.
        /// </summary>
        public ushort State
        {
            get
            {
                return ReadUInt16(0);
            }

        }


        /// <summary>
        /// Type 18 with one word: 1 when state is true, 0 when false.
        /// </summary>
        public static byte[] CreateState(bool state)
        {
            int length = 2;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)18).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            if (state)
            {
                System.BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
            }
            else
            {
                System.BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
            }
            return record;
        }

    }


    /// <summary>
    /// The body holds a leading word, four words read as ValueA to ValueD, and then a
    /// zero-terminated UTF-16 name from body offset 10.
    /// </summary>
    internal class NameRecord : BiffRecord
    {
        internal NameRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        internal NameRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        /// <summary>
        /// Builds a complete record from a CellReference instead of wrapping a buffer. The body is
        /// the word 2048, the owner's bytes, the prefix in UTF-16 little-endian and a two-byte zero
        /// terminator.
        /// </summary>
        internal NameRecord(CellReference reference)
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.AddRange(System.BitConverter.GetBytes((ushort)2048));
            buffer.AddRange(reference.Owner.ToBytes());
            buffer.AddRange(System.Text.Encoding.Unicode.GetBytes(reference.Prefix));
            buffer.AddRange(System.BitConverter.GetBytes((ushort)0));
            // The length is measured and inserted while the buffer still holds only the body; the
            // type word then goes in front, giving type, length, body. Swapping the two inserts
            // would count the type in the length and put the words in the wrong order.
            buffer.InsertRange(0, System.BitConverter.GetBytes((ushort)buffer.Length));
            buffer.InsertRange(0, System.BitConverter.GetBytes((ushort)2048));
            data = buffer.ToArray();
            // Offset 4 puts reads in this class past the type and length words, matching records
            // wrapped from a buffer.
            offset = 4;
        }


        /// <summary>
        /// Words at body offsets 2, 4, 6 and 8 are widened to uint. Offset 0 holds the leading word
        /// the constructor writes as 2048.
        /// </summary>
        public uint ValueA
        {
            get
            {
                return ReadUInt16(2);
            }

        }


        public uint ValueB
        {
            get
            {
                return ReadUInt16(4);
            }

        }


        public uint ValueC
        {
            get
            {
                return ReadUInt16(6);
            }

        }


        public uint ValueD
        {
            get
            {
                return ReadUInt16(8);
            }

        }


        /// <summary>
        /// Collects bytes from body offset 10 until two zero bytes begin at an even count of
        /// collected bytes, which is a UTF-16 null code unit, and decodes them without the
        /// terminator. The odd-length test matters: for "A" followed by U+4100 the bytes are 41 00
        /// 00 41, and without it the loop would stop after one byte.
        /// </summary>
        public string Name
        {
            get
            {
                ByteBuffer2 buffer = new ByteBuffer2();
                int position = 10;
                while (buffer.Length % 2 != 0 || ReadByte(position) != 0 || ReadByte(position + 1) != 0)
                {
                    buffer.Add(ReadByte(position));
                    position++;
                }
                return System.Text.Encoding.Unicode.GetString(buffer.ToArray(), 0, buffer.Length);
            }

        }


    }


    internal class ModeRecord : BiffRecord
    {
        internal ModeRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal ModeRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        /// <summary>
        /// Bit 0 of the word at body offset 0; IsModeB tests bit 1 of the same word.
        /// </summary>
        public bool IsModeA
        {
            get
            {
                return (ReadUInt16(0) & 1) == 1;
            }

        }


        public bool IsModeB
        {
            get
            {
                return (ReadUInt16(0) & 2) == 2;
            }

        }


        /// <summary>
        /// Declares a 4-byte body but writes only the first word, 1; the second word stays zero
        /// from array creation. The result reads IsModeA true and IsModeB false.
        /// </summary>
        public static byte[] CreateMode()
        {
            int length = 4;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)4158).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
            return record;
        }

    }


    internal class CodeRecord2 : BiffRecord
    {
        internal CodeRecord2(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal CodeRecord2(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public ushort Code
        {
            get
            {
                return ReadUInt16(0);
            }

        }


        /// <summary>
        /// Same shape as CreateMode, with type 4160: the first word is 1 and the second stays zero.
        /// </summary>
        public static byte[] CreateCode()
        {
            int length = 4;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)4160).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
            return record;
        }

    }


    /// <summary>
    /// Derives from FileInfoRecord and decodes a packed 32-bit value at body offset 6.
    /// </summary>
    internal class RatioRecord : FileInfoRecord
    {
        internal RatioRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal RatioRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public double Ratio
        {
            get
            {
                return DecodeRatio(ReadUInt32(6));
            }

        }


        /// <summary>
        /// The low two bits of packed are tags, and the upper 30 bits carry the number.
        /// </summary>
        public static double DecodeRatio(uint packed)
        {
            double value;
            if ((packed & 2u) != 2u)
            {
                // Bit 1 clear: the upper 30 bits become the top 32 bits of a double whose low 32
                // bits are zero. Example: 0x3FF00000 gives 1.0.
                value = System.BitConverter.Int64BitsToDouble((long)(packed & 4294967292u) << 32);
            }
            else
            {
                // Bit 1 set: casting to int makes the shift arithmetic, so the sign is kept.
                // Example: 103 gives 25, and 0xFFFFFFFE gives -1.
                value = (int)packed >> 2;
            }
            if ((packed & 1u) == 1u)
            {
                // Bit 0 set divides either form by 100, so 103 decodes to 0.25 in the end.
                value /= 100d;
            }
            return value;
        }

    }


    /// <summary>
    /// Words at body offsets 0, 2 and 4, then a word at offset 6 that packs a 15-bit length with a
    /// flag in bit 15. It also exposes words at offsets 12 and 14; bytes 8–11 have no getter.
    /// </summary>
    internal class HeaderInfoRecord : BiffRecord
    {
        internal HeaderInfoRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        internal HeaderInfoRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        public ushort Signature
        {
            get
            {
                return ReadUInt16(0);
            }

        }


        public ushort Version
        {
            get
            {
                return ReadUInt16(2);
            }

        }


        public ushort Revision
        {
            get
            {
                return ReadUInt16(4);
            }

        }


        public uint Length
        {
            get
            {
                // Keeps the low 15 bits; a word of 0x8010 gives Length 16.
                return (ushort)(ReadUInt16(6) & 32767);
            }

        }


        public bool IsCompressed
        {
            get
            {
                // True when bit 15 is clear, so 0x8010 gives false and 0x0010 gives true.
                return !((ReadUInt16(6) & 32768) == 32768);
            }

        }


        public ushort Checksum
        {
            get
            {
                return ReadUInt16(12);
            }

        }


        public ushort ExtraSize
        {
            get
            {
                // Keeps the low 12 bits; 0xF123 gives 0x123, which is 291.
                return (ushort)(ReadUInt16(14) & 4095);
            }

        }


    }


    /// <summary>
    /// Derives from FileInfoRecord. Text and the index ranges after it are laid out in one of two
    /// ways, chosen by the inherited IsModifiable flag.
    /// </summary>
    internal class TextRecord2 : FileInfoRecord
    {
        internal TextRecord2(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        /// <summary>
        /// Holds System.Text.Encoding.Default until a caller sets another encoding.
        /// </summary>
        private System.Text.Encoding encoding = System.Text.Encoding.Default;


        internal TextRecord2(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public System.Text.Encoding Encoding
        {
            get
            {
                return encoding;
            }

            set
            {
                encoding = value;
            }
        }


        public ushort Count
        {
            get
            {
                return ReadUInt16(6);
            }

        }


        public string Text
        {
            get
            {
                // Both readers start at absolute position offset + 6, where the Count word sits;
                // IsModifiable picks the StringCodec format.
                if (this.IsModifiable)
                {
                    return StringCodec.ReadDisplayString(data, offset + 6);
                }
                return StringCodec.ReadWordString(data, offset + 6);
            }

        }


        public ushort ItemCount
        {
            get
            {
                if (this.IsModifiable)
                {
                    // In the modifiable layout, bit 0 of the option byte at body offset 8 makes
                    // each character two bytes, and the item count sits one byte past the
                    // characters. Example: Count 5 with the bit set reads offset 8 + 10 + 1 = 19,
                    // and with it clear 8 + 5 + 1 = 14. The other layout has no option byte, so
                    // the count is at 8 + Count.
                    return ReadByte(8 + Count * ((ReadByte(8) & 1) == 1 ? 2 : 1) + 1);
                }
                return ReadByte(8 + Count);
            }

        }


        public IndexRange[] Items
        {
            get
            {
                IndexRangeCollection ranges = new IndexRangeCollection();
                uint start;
                if (this.IsModifiable)
                {
                    // Modifiable items start 3 bytes past the characters, 8 + 10 + 3 = 21 in the
                    // example above, and each item is two words (4 bytes). In the other layout,
                    // items follow the count byte directly and take 2 bytes each.
                    start = (uint)(8 + Count * ((ReadByte(8) & 1) == 1 ? 2 : 1) + 3);
                }
                else
                {
                    start = (uint)(8 + Count + 1);
                }
                // ItemCount is a property, so it is read from the buffer again on every loop test.
                for (int index = 0; index < ItemCount; index++)
                {
                    ushort first, second;
                    if (this.IsModifiable)
                    {
                        first = ReadUInt16((int)start + index * 4);
                        second = ReadUInt16((int)start + index * 4 + 2);
                    }
                    else
                    {
                        first = ReadByte((int)start + index * 2);
                        second = ReadByte((int)start + index * 2 + 1);
                        // In the byte layout, a second value above 4 is lowered by one, so 5
                        // becomes 4 and 7 becomes 6, while 0–4 stay the same. The word layout
                        // makes no such change.
                        if (second > 4)
                        {
                            second--;
                        }
                    }
                    ranges.Add(new IndexRange(first, second));
                }
                return ranges.ToArray();
            }

        }


    }


    /// <summary>
    /// Two words, Width and Height, then a style word whose bits 0, 1 and 2 give bold, italic and
    /// underline.
    /// </summary>
    internal class StyleRecord2 : BiffRecord
    {
        internal StyleRecord2(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        internal StyleRecord2(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        public ushort Width
        {
            get
            {
                return ReadUInt16(0);
            }

        }


        public ushort Height
        {
            get
            {
                return ReadUInt16(2);
            }

        }


        public bool IsBold
        {
            get
            {
                return (Style & 1) == 1;
            }

        }


        public bool IsItalic
        {
            get
            {
                return (Style & 2) == 2;
            }

        }


        public bool IsUnderlined
        {
            get
            {
                return (Style & 4) == 4;
            }

        }


        public ushort Style
        {
            get
            {
                return ReadUInt16(4);
            }

        }


        /// <summary>
        /// Writes type 4123 with Width 100, Height 1 and a style word whose bit 0 follows bold. The
        /// italic and underline bits are never set.
        /// </summary>
        public static byte[] CreateStyle(bool bold)
        {
            int length = 6;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)4123).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            System.BitConverter.GetBytes((ushort)100).CopyTo(record, 4);
            System.BitConverter.GetBytes((ushort)1).CopyTo(record, 6);
            ushort style = 0;
            if (bold)
            {
                style |= 1;
            }
            System.BitConverter.GetBytes(style).CopyTo(record, 8);
            return record;
        }

    }


    /// <summary>
    /// Stores a percentage as a signed numerator and denominator at body offsets 0 and 2.
    /// </summary>
    internal class PercentRecord : BiffRecord
    {
        internal PercentRecord(byte[] buffer, uint start) 
            : base(buffer, start)
        {
        }


        internal PercentRecord(byte[] buffer) 
            : this(buffer, 0u)
        {
        }


        public short Numerator
        {
            get
            {
                return ReadInt16(0);
            }

        }


        public short Denominator
        {
            get
            {
                return ReadInt16(2);
            }

        }


        public uint Percent
        {
            get
            {
                // Example: 3/2 gives round(150.0) = 150. Math.Round rounds an exact .5 to the even
                // integer by default, so 1/8 (12.5) gives 12.
                return (uint)System.Math.Round(Numerator / (double)Denominator * 100d);
            }

        }


        /// <summary>
        /// Reduces percent/100 by their greatest common divisor before storing. Example: 150 gives
        /// divisor 50 and 3/2, and 75 gives divisor 25 and 3/4, which Percent reads back as 75.
        /// </summary>
        public static byte[] CreatePercent(uint percent)
        {
            int length = 4;
            byte[] record = new byte[length + 4];
            System.BitConverter.GetBytes((ushort)160).CopyTo(record, 0);
            System.BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
            int divisor = MathUtil.Gcd((int)percent, 100);
            System.BitConverter.GetBytes((short)(percent / divisor)).CopyTo(record, 4);
            System.BitConverter.GetBytes((short)(100 / divisor)).CopyTo(record, 6);
            return record;
        }

    }


}
