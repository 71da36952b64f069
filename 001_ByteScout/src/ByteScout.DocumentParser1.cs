/// <summary>
/// Reads typed fields from spreadsheet records that sit at a byte position inside a shared buffer,
/// using the BiffRecord or ModifiableRecord base readers at fixed payload offsets. CodepageRecord
/// and SheetProtectionRecord can also build a fresh record with a static Create. Create writes a
/// 2-byte type code and a 2-byte payload length, then the payload. When CellRecord.Value finds a
/// string result, it decodes the record or records that follow the cell in the same buffer. So that
/// path needs the buffer to hold those records in stream order.
/// </summary>
internal class SheetReferenceRecord : BiffRecord {
    internal SheetReferenceRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    internal SheetReferenceRecord(byte[] buffer) : this(buffer, 0u) {
    }
    public bool IsEnabled {
        get {
            return ReadUInt16(0) == 1;
        }
    }
    public ushort Row {
        get {
            return ReadUInt16(2);
        }
    }
    public ushort Column {
        get {
            return ReadUInt16(4);
        }
    }
    public string Name {
        get {
            // The name is decoded by a new ValueRecord2 built on every get, starting four bytes
            // past offset rather than through the base readers.
            ValueRecord2 nameRecord = new ValueRecord2(data, (uint) (offset + 4));
            return nameRecord.Text;
        }
    }
}

internal class CodepageRecord : BiffRecord {
    internal CodepageRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal CodepageRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    public ushort Code {
        get {
            return ReadUInt16(0);
        }
    }
    /// <summary>
    /// Produces a standalone 6-byte record in BitConverter's machine byte order: the type code at
    /// 0, payload length 2 at 2, then the code at 4, which Code reads back from payload offset 0.
    /// </summary>
    public static byte[] Create(ushort code) {
        int length = 2;
        byte[] result = new byte[length + 4];
        System.BitConverter.GetBytes((ushort) 4134).CopyTo(result, 0);
        System.BitConverter.GetBytes((ushort) length).CopyTo(result, 2);
        System.BitConverter.GetBytes(code).CopyTo(result, 4);
        return result;
    }
}

internal class ChecksumRecord : BiffRecord {
    private ColumnInfoRecord columnInfo;
    internal ChecksumRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal ChecksumRecord(byte[] buffer, uint position) : base(buffer, position) {
        columnInfo = new ColumnInfoRecord(buffer, (int) position);
    }
    public uint Checksum {
        get {
            return ReadUInt32(12);
        }
    }
}

internal class ShortNameRecord : ModifiableRecord {
    internal ShortNameRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal ShortNameRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    internal ushort NameLength {
        get {
            return ReadUInt16(0);
        }
    }
    internal string Name {
        get {
            // Both layouts start two bytes past offset, just after the NameLength word. Modifiable
            // records are decoded with the ValueRecord2 layout, and the rest as a StringCodec
            // short string.
            if (base.IsModifiable) {
                var nameRecord = new ValueRecord2(data, (uint) (offset + 2), true);
                return nameRecord.Text;
            }
            return StringCodec.ReadShortString(data, offset + 2);
        }
    }
}

internal class CellRecord : PriceRecord {
    internal CellRecord(byte[] buffer) : this(buffer, 0u) {
    }
    private System.Text.Encoding textEncoding = System.Text.Encoding.Default;
    internal CellRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    public System.Text.Encoding TextEncoding {
        get {
            return textEncoding;
        }
        set {
            textEncoding = value;
        }
    }
    public uint Flags {
        get {
            return ReadUInt16(14);
        }
    }
    /// <summary>
    /// The 8 bytes at payload offset 6 hold either a plain double or a tagged value whose top 16
    /// bits are all ones. For example, bits 0xFFFF000000010001 give type byte 1 and value byte 1,
    /// so the result is true. The result is a double, a string, a bool, a FormulaError or null.
    /// </summary>
    public object Value {
        get {
            long bits = ReadInt64(6);
            // Any pattern without all ones in the top 16 bits is taken as the IEEE double itself.
            if ((bits & unchecked((long) 0xffff000000000000)) != unchecked((long) 0xffff000000000000)) {
                return System.BitConverter.Int64BitsToDouble(bits);
            }
            byte valueType = (byte) (bits & 0xff);
            // The value byte is bits 16 to 23 of the tagged word, used as the bool for type 1 and
            // the error code for type 2.
            byte valueByte = (byte) ((bits >> 16) & 0xff);
            switch (valueType) {
                // A string result is not stored in the cell. It comes from the record that starts
                // right after this one, and an empty string is returned when that record is not a
                // SharedStringRecord.
                case 0x00: {
                    var next = BiffRecord.Create(data, (uint) (base.Start + TotalLength));
                    // At most one HeaderRecord2 between the cell and its string is skipped.
                    if (next is HeaderRecord2) next = BiffRecord.Create(data, (uint) (next.Start + next.TotalLength));
                    if (next is SharedStringRecord) {
                        ((SharedStringRecord) next).TextEncoding = textEncoding;
                        return ((SharedStringRecord) next).Text;
                    }
                    return string.Empty;
                }
                case 0x01:
                    return valueByte != 0;
                case 0x02:
                    return (FormulaError) valueByte;
                default:
                    return null;
            }
        }
    }
    public ushort Format {
        get {
            return ReadUInt16(20);
        }
    }
    public bool HasFormula {
        get {
            // A formula needs both bit 3 of Flags and the byte at payload 22 equal to 1. A byte
            // value of 2 instead marks IsShared.
            return ((Flags & 8u) == 8u) && ReadByte(22) == 1;
        }
    }
    public bool IsShared {
        get {
            return ReadByte(22) == 2;
        }
    }
    public byte[] RawBytes {
        get {
            // The bytes copied run from payload offset 20, where Format starts, to the end of the
            // payload, so PayloadLength must be at least 20.
            return ReadBytes(20, (base.PayloadLength - 20));
        }
    }
}

internal class SharedStringRecord : ModifiableRecord {
    internal SharedStringRecord(byte[] buffer) : this(buffer, 0u) {
    }
    private System.Text.Encoding textEncoding = System.Text.Encoding.Default;
    internal SharedStringRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    public System.Text.Encoding TextEncoding {
        get {
            return textEncoding;
        }
        set {
            textEncoding = value;
        }
    }
    public ushort Size {
        get {
            return ReadUInt16(0);
        }
    }
    public string Text {
        get {
            // Modifiable records are decoded from offset with ValueRecord2. Others are read from
            // payload offset 4 by ReadString.
            if (base.IsModifiable) {
                var textRecord = new ValueRecord2(data, (uint) offset, true);
                return textRecord.Text;
            }
            return ReadString(4, true);
        }
    }
}

internal class SheetProtectionRecord : BiffRecord {
    internal SheetProtectionRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal SheetProtectionRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    public ushort Id {
        get {
            return ReadUInt16(0);
        }
    }
    private ushort Options {
        get {
            return ReadUInt16(2);
        }
    }
    public bool IsLocked {
        get {
            return (Options & 1) == 1;
        }
    }
    public bool IsHidden {
        get {
            return (Options & 2) == 2;
        }
    }
    /// <summary>
    /// Builds an 8-byte record whose payload holds a style word (4 when shadow, else 0) and an
    /// options word. Locked sets bit 1 and hidden sets bit 2, so locked and hidden gives 3, which
    /// IsLocked and IsHidden read back.
    /// </summary>
    public static byte[] Create(bool shadow, bool locked, bool hidden) {
        int length = 4;
        byte[] result = new byte[length + 4];
        System.BitConverter.GetBytes((ushort) 4146).CopyTo(result, 0);
        System.BitConverter.GetBytes((ushort) length).CopyTo(result, 2);
        int style;
        if (!shadow) style = 0;
        else style = 4;
        System.BitConverter.GetBytes((ushort) style).CopyTo(result, 4);
        ushort options = 0;
        if (locked) options |= 1;
        if (hidden) options |= 2;
        System.BitConverter.GetBytes(options).CopyTo(result, 6);
        return result;
    }
}
