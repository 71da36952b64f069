/// <summary>
/// Reads and builds further spreadsheet record types over a byte buffer through BiffRecord or
/// ModifiableRecord, taking fields from fixed payload offsets. Static Create methods and several
/// constructors assemble a type code and a payload length, followed by the payload. TextRecord and
/// LookupTableRecord can own a newly allocated data array, and LookupTableRecord swaps in a longer
/// array each time an entry is added. TextRecord keeps a Kind, set by its constructors or by
/// callers, that decides how Text, Index, Extra, Payload, HasData and RawData interpret the same
/// bytes. FormatTableRecord and DocumentRecord find their variable-length parts from counts and
/// lengths stored earlier in the payload.
/// </summary>
internal class SheetHeaderRecord : BiffRecord {
    internal SheetHeaderRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal SheetHeaderRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    public bool IsEnabled {
        get {
            return (ReadUInt16(0) & 1) == 1;
        }
    }
    public uint FirstOffset {
        get {
            return ReadUInt32(2);
        }
    }
    public uint SecondOffset {
        get {
            return ReadUInt32(6);
        }
    }
    public int Version {
        get {
            return ReadInt32(10);
        }
    }
    public uint DataSize {
        get {
            return ReadUInt32(14);
        }
    }
    /// <summary>
    /// Builds a 22-byte record: a 4-byte header and an 18-byte payload. The flags word starts as 4
    /// and gains bit 1 when list.Flagged, so a flagged list writes 5. A record built here reads
    /// back Version as -1 and DataSize as list.Count, since those sit at payload offsets 10 and 14.
    /// </summary>
    public static byte[] Create(DataValidationList list) {
        int length = 18;
        byte[] result = new byte[length + 4];
        System.BitConverter.GetBytes((ushort) 434).CopyTo(result, 0);
        System.BitConverter.GetBytes((ushort) length).CopyTo(result, 2);
        ushort flags = 4;
        if (list.Flagged) {
            flags |= 1;
        }
        System.BitConverter.GetBytes(flags).CopyTo(result, 4);
        System.BitConverter.GetBytes(list.FirstOffset).CopyTo(result, 6);
        System.BitConverter.GetBytes(list.SecondOffset).CopyTo(result, 10);
        System.BitConverter.GetBytes(-1).CopyTo(result, 14);
        System.BitConverter.GetBytes((uint) list.Count).CopyTo(result, 18);
        return result;
    }
}

internal class BlankRecord : BiffRecord {
    internal BlankRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal BlankRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    /// <summary>
    /// The result is only the 4-byte header with a payload length of 0.
    /// </summary>
    public static byte[] CreateEmpty() {
        int length = 0;
        var result = new byte[length + 4];
        System.BitConverter.GetBytes((ushort) 4148).CopyTo(result, 0);
        System.BitConverter.GetBytes((ushort) length).CopyTo(result, 2);
        return result;
    }
}

internal class ReservedRecord : BiffRecord {
    internal ReservedRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    internal ReservedRecord(byte[] buffer) : this(buffer, 0u) {
    }
}

internal class TextRecord : ModifiableRecord {
    private CellKind2 kind;
    internal TextRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal TextRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    /// <summary>
    /// Builds an AddIn-kind record with a 10-byte payload prefix left zero, the encoded name at
    /// data offset 10 (payload 6, where Text reads it), and four fixed bytes after the name.
    /// </summary>
    internal TextRecord(string name) {
        byte[] encodedName = StringCodec.EncodeShortString(name);
        this.data = new byte[14 + encodedName.Length];
        System.BitConverter.GetBytes((ushort) 35).CopyTo(this.data, 0);
        // The length is passed as an int, so GetBytes gives four bytes and also fills data bytes 4
        // and 5 with the high half of the value.
        System.BitConverter.GetBytes(10 + encodedName.Length).CopyTo(this.data, 2);
        System.Array.Copy(encodedName, 0, this.data, 10, encodedName.Length);
        System.Array.Copy(new byte[] {0x02, 0x00, 0x1c, 0x17}, 0, this.data, 10 + encodedName.Length, 4);
        this.kind = CellKind2.AddIn;
    }
    /// <summary>
    /// Builds an External-kind record whose payload is a zero word, a sheet word, another zero
    /// word, the encoded name and an optional length-prefixed formula.
    /// </summary>
    internal TextRecord(string name, byte[] formula, int sheetIndex) {
        ByteBuffer2 buffer = new ByteBuffer2();
        byte[] encodedName = StringCodec.EncodeShortString(name);
        buffer.AddRange(System.BitConverter.GetBytes((ushort) 0));
        // The stored sheet value is one-based, with 0 for no sheet. For example, sheetIndex 2 is
        // written as 3 and any negative index as 0, and Index later returns this stored word.
        if (sheetIndex <= -1) {
            buffer.AddRange(System.BitConverter.GetBytes((ushort) 0));
        } else {
            buffer.AddRange(System.BitConverter.GetBytes((ushort) (sheetIndex + 1)));
        }
        buffer.AddRange(System.BitConverter.GetBytes((ushort) 0));
        buffer.AddRange(encodedName);
        // A null or empty formula is left out entirely, not written as a zero length, so Payload
        // then returns null.
        if (formula != null && formula.Length != 0) {
            buffer.AddRange(System.BitConverter.GetBytes((ushort) formula.Length));
            buffer.AddRange(formula);
        }
        // The length is taken before any header bytes are added, so it counts only the payload.
        // The type code is inserted last so that it ends up first.
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort) buffer.Length));
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort) 35));
        this.data = buffer.ToArray();
        this.kind = CellKind2.External;
    }
    /// <summary>
    /// The options start at 0x7FF0, then advise adds 0x02, picture 0x04 and ole 0x8000. For
    /// example, advise with ole gives 0xFFF2. The options are followed by four zero bytes and the
    /// name.
    /// </summary>
    internal TextRecord(string name, bool advise, bool ole, bool picture) {
        ByteBuffer2 buffer = new ByteBuffer2();
        byte[] encodedName = StringCodec.EncodeShortString(name);
        ushort options = 16 | 0x7fe0;
        if (advise) options |= 0x02;
        if (picture) options |= 0x04;
        if (ole) options |= 0x8000;
        buffer.AddRange(System.BitConverter.GetBytes(options));
        buffer.AddRange(System.BitConverter.GetBytes(0u));
        buffer.AddRange(encodedName);
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort) buffer.Length));
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort) 35));
        this.data = buffer.ToArray();
        this.kind = CellKind2.OleLink;
    }
    /// <summary>
    /// Like the previous overload, this one writes a 4-byte zero field after the options; here the
    /// optional extra bytes follow the name.
    /// </summary>
    internal TextRecord(string name, bool advise, bool ole, bool picture, byte[] extra) {
        ByteBuffer2 buffer = new ByteBuffer2();
        byte[] encodedName = StringCodec.EncodeShortString(name);
        ushort options = 0;
        if (advise) options |= 2;
        if (picture) options |= 4;
        if (ole) options |= 8;
        // Only one of these extra bits is added: 512 when extra bytes are given, otherwise 480 for
        // ole or 64 for picture. For example, ole alone with no extra gives 8 | 480 = 488.
        if (extra != null && extra.Length != 0) options |= 512;
        else if (ole) options |= 480;
        else if (picture) options |= 64;
        buffer.AddRange(System.BitConverter.GetBytes(options));
        buffer.AddRange(System.BitConverter.GetBytes(0u));
        buffer.AddRange(encodedName);
        if (extra != null && extra.Length != 0) {
            buffer.AddRange(extra);
        }
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort) buffer.Length));
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort) 35));
        this.data = buffer.ToArray();
        this.kind = CellKind2.OleLink;
    }
    /// <summary>
    /// Changing Kind does not touch the bytes. It only changes which branch Text, Index, Extra,
    /// Payload, HasData and RawData take.
    /// </summary>
    public CellKind2 Kind {
        get {
            return kind;
        }
        set {
            kind = value;
        }
    }
    internal bool IsCompact {
        get {
            return (Flags & 1) == 1;
        }
    }
    internal bool IsWide {
        get {
            return (Flags & 2) == 2;
        }
    }
    internal bool IsBold {
        get {
            return (Flags & 4) == 4;
        }
    }
    internal bool IsItalic {
        get {
            return (Flags & 8) == 8;
        }
    }
    internal bool IsUnderlined {
        get {
            return (Flags & 16) == 16;
        }
    }
    internal bool IsSymbol {
        get {
            return (Flags & 32768) == 32768;
        }
    }
    /// <summary>
    /// This is the first payload word, and the properties above test single bits of it.
    /// </summary>
    internal ushort Flags {
        get { return ReadUInt16(0); }
    }
    /// <summary>
    /// Only the External kind has a sheet word. Every other kind returns -1 without reading.
    /// </summary>
    public int Index {
        get {
            if (kind == CellKind2.External) {
                return ReadUInt16(2);
            }
            return -1;
        }
    }
    public string Text {
        get {
            switch (kind) {
                case CellKind2.OleLink:
                case CellKind2.External: {
                    // With bit 0 of Flags set, the name is a built-in name code in the byte at
                    // payload 8 rather than a stored string.
                    if ((Flags & 1) == 1) {
                        var builtInName = (Bytescout.Spreadsheet.Constants.BuiltInNames) ReadByte(8);
                        return builtInName.ToString();
                    }
                    // Modifiable records hold the name in the byte-length layout and others in the
                    // short-string layout. Both start six bytes into the payload.
                    if (base.IsModifiable) {
                        return StringCodec.ReadByteLengthString(data, base.End + 6);
                    }
                    return StringCodec.ReadShortString(data, base.End + 6);
                }
                case CellKind2.AddIn: {
                    if (base.IsModifiable) {
                        return StringCodec.ReadByteLengthString(data, base.End + 6);
                    }
                    return StringCodec.ReadShortString(data, base.End + 6);
                }
                default:
                    break;
            }
            return string.Empty;
        }
    }
    public uint Extra {
        get {
            // The uint at payload 2 is returned only for OleLink records with bit 4 of Flags set,
            // and 0 otherwise.
            if (((Flags & 16) == 16) & kind == CellKind2.OleLink) {
                return ReadUInt32(2);
            }
            return 0u;
        }
    }
    /// <summary>
    /// Returns the bytes after the name in an External record, which for a record from the External
    /// constructor are the formula length word and formula. For example, a name length byte of 3
    /// gives start 6 + 3 + 1 = 10, and a PayloadLength of 16 yields 6 bytes.
    /// </summary>
    public byte[] Payload {
        get {
            switch (kind) {
                case CellKind2.External: {
                    uint start = 6u;
                    // The name's size is taken from ValueRecord2.EndOffset for modifiable records,
                    // or as its length byte plus one otherwise.
                    if (base.IsModifiable) start += new ValueRecord2(data, (uint) (offset + 6), false).EndOffset;
                    else start += data[offset + 6] + 1u;
                    // A name that fills the payload leaves nothing to return, and null is returned
                    // rather than an empty array.
                    if (start >= base.PayloadLength) {
                        return null;
                    }
                    uint remaining = base.PayloadLength - start;
                    if (remaining > 0) {
                        byte[] result = new byte[(int) remaining];
                        System.Buffer.BlockCopy(data, (int) (offset + start), result, 0, (int) remaining);
                        return result;
                    }
                    return null;
                }
                default:
                    break;
            }
            return null;
        }
    }
    public bool HasData {
        get {
            switch (kind) {
                case CellKind2.OleLink: {
                    if ((Flags & 8) == 8 && (Flags & 16) == 0) {
                        return false;
                    }
                    uint nameLength;
                    if (base.IsModifiable) {
                        nameLength = new ValueRecord2(data, (uint) (offset + 6), false).EndOffset;
                    } else {
                        nameLength = data[offset + 6] + 1u;
                    }
                    // As in Payload, the name length here is counted with its length byte, so
                    // for a 5-byte name the test is PayloadLength > 12.
                    return base.PayloadLength > nameLength + 6u;
                }
            }
            return false;
        }
    }
    public byte[] RawData {
        get {
            switch (kind) {
                case CellKind2.OleLink: {
                    // This uses the same test as HasData: bit 3 set with bit 4 clear means there
                    // is no data after the name. Otherwise the bytes after the six-byte prefix and
                    // name are copied out as in Payload.
                    if ((Flags & 8) == 8 && (Flags & 16) == 0) {
                        return null;
                    }
                    uint start = 6;
                    if (base.IsModifiable) {
                        var nameRecord = new ValueRecord2(data, (uint) offset + start, false);
                        start += nameRecord.EndOffset;
                    } else start += data[offset + start] + 1u;
                    if (start >= base.PayloadLength) {
                        return null;
                    }
                    uint remaining = base.PayloadLength - start;
                    if (remaining > 0) {
                        byte[] result = new byte[(int) remaining];
                        System.Buffer.BlockCopy(data, (int) (offset + start), result, 0, (int) remaining);
                        return result;
                    }
                    return null;
                }
                default:
                    break;
            }
            return null;
        }
    }
}

internal class LookupTableRecord : ModifiableRecord {
    private CellKind2 kind;
    internal LookupTableRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal LookupTableRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    /// <summary>
    /// Builds an empty 6-byte record with a payload length of 2 and an entry count of 0, ready for
    /// InsertEntry or AddEntry.
    /// </summary>
    internal LookupTableRecord() {
        this.data = new byte[6];
        System.BitConverter.GetBytes((ushort) 23).CopyTo(this.data, 0);
        System.BitConverter.GetBytes((ushort) 2).CopyTo(this.data, 2);
        System.BitConverter.GetBytes((ushort) 0).CopyTo(this.data, 4);
    }
    /// <summary>
    /// Decodes every payload byte after the first with Encoding.Default, whatever TextEncoding a
    /// caller may use elsewhere.
    /// </summary>
    public char[] ReadText() {
        return System.Text.Encoding.Default.GetChars(this.data, this.End + 1, this.PayloadLength - 1);
    }
    public CellKind2 Kind {
        get {
            if (base.IsModifiable) {
                return default(CellKind2);
            }
            // An AddIn kind is inferred only from a 2-byte payload whose word equals 14849, and
            // the result is cached in kind. Modifiable records always report the default kind.
            if (kind == default(CellKind2) && PayloadLength == 2 && EntryCount == 14849) {
                kind = CellKind2.AddIn;
            }
            return kind;
        }
    }
    public ushort EntryCount {
        get { return ReadUInt16(0); }
    }
    /// <summary>
    /// Entries are 6 bytes each after the 2-byte count, with entry i at payload 2 + 6 * i. For
    /// example, entry 1's first value is at payload 8. An index at or beyond EntryCount returns -1.
    /// </summary>
    public int GetFirstValue(ushort index) {
        if (index < EntryCount) return ReadUInt16((index * 6) + 2);
        return -1;
    }
    public int GetSecondValue(ushort index) {
        if (index < EntryCount) return ReadUInt16((index * 6) + 4);
        return -1;
    }
    public void SetSecondValue(ushort index, ushort value) {
        // Unlike the getters, the setters do not check index against EntryCount.
        WriteUInt16(value, (index * 6) + 4);
    }
    public int GetThirdValue(ushort index) {
        if (index < EntryCount) return ReadUInt16((index * 6) + 6);
        return -1;
    }
    public void SetThirdValue(ushort index, ushort value) {
        WriteUInt16(value, (index * 6) + 6);
    }
    /// <summary>
    /// Copies the whole record into an array 6 bytes longer, raises the payload length and count
    /// words in the copied header, and appends the three values. For example, the empty record from
    /// the parameterless constructor grows from 6 to 12 bytes with length 8 and count 1.
    /// </summary>
    public void InsertEntry(ushort first, ushort second, ushort third) {
        var extended = new byte[this.TotalLength + 6];
        System.Buffer.BlockCopy(this.data, this.Start, extended, 0, this.TotalLength);
        System.BitConverter.GetBytes((ushort) (extended.Length - 4)).CopyTo(extended, 2);
        System.BitConverter.GetBytes((ushort) (EntryCount + 1)).CopyTo(extended, 4);
        System.BitConverter.GetBytes(first).CopyTo(extended, this.TotalLength);
        System.BitConverter.GetBytes(second).CopyTo(extended, this.TotalLength + 2);
        System.BitConverter.GetBytes(third).CopyTo(extended, this.TotalLength + 4);
        this.data = extended;
    }
    /// <summary>
    /// Returns the index of an existing entry with the same Index, Width and Height instead of
    /// adding a duplicate. Otherwise it appends the entry the same way InsertEntry does.
    /// </summary>
    public int AddEntry(LayoutDefaults entry) {
        for (ushort i = 0; i < EntryCount; i++) {
            if (GetFirstValue(i) == entry.Index && GetSecondValue(i) == entry.Width && GetThirdValue(i) == entry.Height) {
                return i;
            }
        }
        var extended = new byte[this.TotalLength + 6];
        System.Buffer.BlockCopy(this.data, this.Start, extended, 0, this.TotalLength);
        System.BitConverter.GetBytes((ushort) (extended.Length - 4)).CopyTo(extended, 2);
        System.BitConverter.GetBytes((ushort) (EntryCount + 1)).CopyTo(extended, 4);
        System.BitConverter.GetBytes((ushort) entry.Index).CopyTo(extended, this.TotalLength);
        System.BitConverter.GetBytes(entry.Width).CopyTo(extended, this.TotalLength + 2);
        System.BitConverter.GetBytes(entry.Height).CopyTo(extended, this.TotalLength + 4);
        this.data = extended;
        // The new index is read back from the replaced data as the updated count minus one.
        return EntryCount - 1;
    }
}

internal class PaneRecord : BiffRecord {
    internal PaneRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal PaneRecord(byte[] buffer, uint position) : base(buffer, position) {
    }
    public ushort RowIndex {
        get {
            return ReadUInt16(0);
        }
    }
    public ushort ColumnIndex {
        get {
            return ReadUInt16(2);
        }
    }
    public ushort FirstRow {
        get {
            return ReadUInt16(4);
        }
    }
    public bool IsFrozen {
        get {
            return ReadUInt16(6) == 1;
        }
    }
    public ushort TopRow {
        get {
            return ReadUInt16(8);
        }
    }
    /// <summary>
    /// Builds a 14-byte record with three fixed words, then the frozen flag as 1 or 0, then topRow.
    /// IsFrozen and TopRow read these back from payload offsets 6 and 8.
    /// </summary>
    public static byte[] Create(bool frozen, ushort topRow) {
        int length = 10;
        byte[] result = new byte[length + 4];
        System.BitConverter.GetBytes((ushort) 4192).CopyTo(result, 0);
        System.BitConverter.GetBytes((ushort) length).CopyTo(result, 2);
        System.BitConverter.GetBytes((ushort) 9135).CopyTo(result, 4);
        System.BitConverter.GetBytes((ushort) 5805).CopyTo(result, 6);
        System.BitConverter.GetBytes((ushort) 200).CopyTo(result, 8);
        int frozenFlag = !frozen ? 0 : 1;
        System.BitConverter.GetBytes((ushort) frozenFlag).CopyTo(result, 10);
        System.BitConverter.GetBytes(topRow).CopyTo(result, 12);
        return result;
    }
}

internal class FormatTableRecord : BiffRecord {
    private ColumnInfoRecord columnInfo;
    internal FormatTableRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal FormatTableRecord(byte[] buffer, uint position) : base(buffer, position) {
        columnInfo = new ColumnInfoRecord(buffer, (int) position);
    }
    public ushort ShapeCount {
        get {
            return ReadUInt16(12);
        }
    }
    public ushort SheetCount {
        get {
            return ReadUInt16(19);
        }
    }
    public uint ExtraOffset {
        get {
            return ReadUInt32(21);
        }
    }
    /// <summary>
    /// Ranges are 8 bytes each starting 27 bytes past End. For example, index 2 is at End + 43.
    /// </summary>
    public CellRange2 GetItem(int index) {
        int position = 27 + (index * 8);
        return new CellRange2(base.Data, base.End + position);
    }
    public CellRange2Collection Items {
        get {
            CellRange2Collection items = new CellRange2Collection();
            // One range is produced for each of SheetCount, and a new collection is built on every
            // get.
            for (var i = 0; i < SheetCount; i++) {
                items.Add(GetItem(i));
            }
            return items;
        }
    }
    public BiffRecordHeader Footer {
        get {
            // The footer sits right after the last range. For example, with SheetCount 2 it is at
            // End + 43. An all-ones uint there means there is no footer, and null is returned.
            if (ReadUInt32(27 + (SheetCount * 8)) == uint.MaxValue) return null;
            return new BiffRecordHeader(base.Data, base.End + 27 + (SheetCount * 8));
        }
    }
}

internal class ObjectRecord : BiffRecord {
    private ColumnInfoRecord columnInfo;
    internal ObjectRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal ObjectRecord(byte[] buffer, uint position) : base(buffer, position) {
        columnInfo = new ColumnInfoRecord(buffer, (int) position);
    }
    public ushort ObjectCount {
        get {
            return ReadUInt16(12);
        }
    }
    public uint ExtraFlags {
        get {
            return ReadUInt32(15);
        }
    }
    public ProtectionFlags Category {
        get {
            // A category is read only when ObjectCount is 2 and ExtraFlags is all ones. In every
            // other case the default ProtectionFlags is returned.
            switch (ObjectCount) {
                case 2: {
                    if (ExtraFlags == uint.MaxValue) return (ProtectionFlags) ReadUInt16(19);
                    break;
                }
            }
            return default(ProtectionFlags);
        }
    }
}

internal class DocumentRecord : BiffRecord {
    private ArchiveEntry table;
    private RecordBlock index;
    internal DocumentRecord(byte[] buffer) : this(buffer, 0u) {
    }
    internal DocumentRecord(byte[] buffer, uint position) : base(buffer, position) {
        // The table and index are parsed only when SheetTotal is positive and Header.second
        // exceeds 1. Otherwise Table and Index stay null. The index block starts DataLength bytes
        // after the table, which starts at End + 14.
        if (SheetTotal > 0) {
            if (Header.second > 1) {
                table = new ArchiveEntry(base.Data, base.End + 14);
                index = new RecordBlock(base.Data, (int) (base.End + 14 + DataLength), table.Block);
            }
        }
    }
    public ushort SheetTotal {
        get {
            return ReadUInt16(0);
        }
    }
    public ushort FirstSheet {
        get {
            return ReadUInt16(2);
        }
    }
    public ushort LastSheet {
        get {
            return ReadUInt16(4);
        }
    }
    public WordPair Header {
        get {
            // Header is rebuilt from the bytes at End + 2 on every get.
            return new WordPair(base.Data, base.End + 2);
        }
    }
    public ResourceFlags Timestamp {
        get {
            return new ResourceFlags(ReadUInt32(6));
        }
    }
    public uint DataLength {
        get {
            return ReadUInt32(10);
        }
    }
    public ArchiveEntry Table {
        get {
            return table;
        }
    }
    public RecordBlock Index {
        get {
            return index;
        }
    }
    public byte[] FirstGuid {
        get {
            byte[] guid = new byte[16];
            // Each GUID property copies 16 bytes into a new array, at End + 6, End + 22 and End +
            // 38, so changing the returned array leaves the record's data untouched.
            System.Buffer.BlockCopy(base.Data, base.End + 6, guid, 0, 16);
            return guid;
        }
    }
    public byte[] SecondGuid {
        get {
            byte[] guid = new byte[16];
            System.Buffer.BlockCopy(base.Data, base.End + 22, guid, 0, 16);
            return guid;
        }
    }
    public byte[] ThirdGuid {
        get {
            byte[] guid = new byte[16];
            System.Buffer.BlockCopy(base.Data, base.End + 38, guid, 0, 16);
            return guid;
        }
    }
}
