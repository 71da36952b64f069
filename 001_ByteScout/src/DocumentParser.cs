/// <summary>
/// Reads and writes small fixed-layout binary records, plus a few variable-length ones. Each class
/// wraps a byte array and offset through its base record type, and each getter is a typed read at a
/// fixed or computed offset. The static Create… methods build a whole record as a new array: a
/// two-byte type code, a two-byte payload length, then the payload. The getters' offsets match the
/// writers' array indexes minus those four header bytes. DescriptorRecord places each field after
/// the strings and blobs before it, so its getters rebuild that chain of sizes on every call.
/// ParameterRecord encodes a row of cell values and later walks them entry by entry.
/// </summary>
internal class CoordinateRecord: BiffRecord {
#line 9
    internal CoordinateRecord(byte[] data): this(data, 0U) {
    }
#line 10
    internal CoordinateRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 12
    public double FirstCoordinate {
#line 13
        get {
            double value = FixedPointConverter.ReadFixedPoint(this.data, this.End);
            // A negative fixed-point value is clamped to 0, so callers never see a negative
            // coordinate; the other three coordinates follow the same rule at 4-byte steps.
            return value < 0? 0: value;
        }
    }
#line 16
    public double SecondCoordinate {
#line 17
        get {
            double value = FixedPointConverter.ReadFixedPoint(this.data, this.End + 4);
            return value < 0? 0: value;
        }
    }
#line 20
    public double ThirdCoordinate {
#line 21
        get {
            double value = FixedPointConverter.ReadFixedPoint(this.data, this.End + 8);
            return value < 0? 0: value;
        }
    }
#line 24
    public double FourthCoordinate {
#line 25
        get {
            double value = FixedPointConverter.ReadFixedPoint(this.data, this.End + 12);
            return value < 0? 0: value;
        }
    }
#line 28
    /// <summary>
    /// Builds a 20-byte record: the header, then four 4-byte fixed-point values at indexes 4, 8, 12
    /// and 16, which are the positions the four coordinate getters read back.
    /// </summary>
    public static byte[] CreateCoordinateBytes(double first, double second, double third, double fourth) {
#line 29
        // The payload is four values of 4 bytes each, so 16 bytes.
        int length = 16;
#line 30
        byte[] bytes = new byte[length + 4];
#line 31
        // Record type code goes in the first two bytes and the payload length in the next two,
        // ahead of any payload.
        System.BitConverter.GetBytes((short)4098).CopyTo(bytes, 0);
#line 32
        byte[] lengthBytes = System.BitConverter.GetBytes((short)length);
#line 33
        lengthBytes.CopyTo(bytes, 2);
#line 35
        FixedPointConverter.WriteFixedPoint(bytes, 4, first);
#line 36
        FixedPointConverter.WriteFixedPoint(bytes, 8, second);
#line 37
        FixedPointConverter.WriteFixedPoint(bytes, 12, third);
#line 38
        FixedPointConverter.WriteFixedPoint(bytes, 16, fourth);
#line 39
        return bytes;
    }
}
internal class StatusRecord: BiffRecord {
#line 50
    internal StatusRecord(byte[] data): this(data, 0U) {
    }
#line 52
    internal StatusRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 54
    public short Code {
#line 55
        get {
            return this.ReadInt16(0);
        }
    }
#line 58
    public short Reserved {
#line 59
        get {
            return this.ReadInt16(2);
        }
    }
#line 61
    public short OffsetX {
#line 62
        get {
            return this.ReadInt16(4);
        }
    }
#line 64
    public short OffsetY {
#line 65
        get {
            return this.ReadInt16(6);
        }
    }
#line 67
    /// <summary>
    /// Reads the same two bytes as OffsetY, but unsigned.
    /// </summary>
    public ushort Size {
#line 68
        get {
            return this.ReadUInt16(6);
        }
    }
#line 70
    public short Stride {
#line 71
        get {
            return this.ReadInt16(8);
        }
    }
#line 73
    public ushort Count {
#line 74
        get {
            return this.ReadUInt16(10);
        }
    }
#line 76
    public ushort Index {
#line 77
        get {
            return this.ReadUInt16(12);
        }
    }
#line 79
    /// <summary>
    /// Packs the chart's view settings into an 18-byte record. Flags start at 20, get bit value 2
    /// for the two clustered 3D chart types, and get bit value 1 when RightAngleAxes is false. For
    /// example, Bar3DClustered with RightAngleAxes false gives 20 | 2 | 1 = 23, and a non-3D chart
    /// with right-angle axes keeps 20.
    /// </summary>
    public static byte[] CreateStatusBytes(ChartModel chart, ChartType chartType) {
#line 80
        int flags = 20;
#line 81
        if (chartType == ChartType.Column3DClustered) {
#line 82
            flags |= 2;
        }
#line 83
        if (chartType == ChartType.Bar3DClustered) {
#line 84
            flags |= 2;
        }
#line 89
        if (chart.RightAngleAxes == false) {
#line 90
            flags |= 1;
        }
#line 91
        int length = 14;
#line 92
        byte[] bytes = new byte[length + 4];
#line 93
        System.BitConverter.GetBytes((short)4154).CopyTo(bytes, 0);
#line 94
        System.BitConverter.GetBytes((short)length).CopyTo(bytes, 2);
#line 95
        // Each chart setting is cast to short, so a value outside the short range is truncated to
        // its low 16 bits rather than rejected.
        System.BitConverter.GetBytes((short)chart.Rotation).CopyTo(bytes, 4);
#line 96
        System.BitConverter.GetBytes((short)chart.Elevation).CopyTo(bytes, 6);
#line 97
        System.BitConverter.GetBytes((short)chart.HeightPercent).CopyTo(bytes, 8);
#line 98
        System.BitConverter.GetBytes((short)chart.Zoom).CopyTo(bytes, 10);
#line 99
        System.BitConverter.GetBytes((short)chart.Perspective).CopyTo(bytes, 12);
#line 100
        // A fixed 150 is written between Perspective and the flags word at every call.
        System.BitConverter.GetBytes((short)150).CopyTo(bytes, 14);
#line 101
        System.BitConverter.GetBytes((short)flags).CopyTo(bytes, 16);
#line 102
        return bytes;
    }
}
internal class FlagRecord: BiffRecord {
#line 104
    internal FlagRecord(byte[] data): this(data, 0U) {
    }
#line 106
    internal FlagRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 108
    public bool IsEnabled {
#line 109
        get {
            // Only a byte equal to exactly 1 counts as enabled; 2 or any other non-zero value
            // reads as false.
            return this.ReadByte(0) == 1;
        }
    }
#line 112
    public byte Mode {
#line 113
        get {
            return this.ReadByte(1);
        }
    }
#line 115
    /// <summary>
    /// Writes a 6-byte record whose two payload bytes are zero; the explicit zeroing repeats what
    /// array allocation already gives.
    /// </summary>
    public static byte[] CreateFlagBytes() {
#line 116
        int length = 2;
#line 117
        byte[] bytes = new byte[length + 4];
#line 118
        System.BitConverter.GetBytes((short)4191).CopyTo(bytes, 0);
#line 119
        byte[] lengthBytes = System.BitConverter.GetBytes((short)length);
#line 120
        lengthBytes.CopyTo(bytes, 2);
#line 122
        bytes[4] = 0;
#line 123
        bytes[5] = 0;
#line 124
        return bytes;
    }
}
internal class ToggleRecord: BiffRecord {
#line 126
    internal ToggleRecord(byte[] data): this(data, 0U) {
    }
#line 128
    internal ToggleRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 130
    public bool IsActive {
#line 131
        get {
            // Only bit 0 of the 16-bit word at offset 16 is tested, so other bits in that word do
            // not change the result.
            return (this.ReadUInt16(16) & 1) == 1;
        }
    }
#line 134
    public ushort Level {
#line 135
        get {
            return this.ReadUInt16(18);
        }
    }
#line 137
    /// <summary>
    /// Builds a 24-byte record. The active flag goes at index 20 and the level at index 22, which
    /// map to payload offsets 16 and 18 read by IsActive and Level. Payload bytes before that stay
    /// zero.
    /// </summary>
    public static byte[] CreateToggleBytes(bool active, ushort level) {
#line 138
        int length = 20;
#line 139
        byte[] bytes = new byte[length + 4];
#line 140
        System.BitConverter.GetBytes((short)4116).CopyTo(bytes, 0);
#line 141
        byte[] lengthBytes = System.BitConverter.GetBytes((short)length);
#line 142
        lengthBytes.CopyTo(bytes, 2);
#line 144
        if (active) {
#line 145
            // The int overload of GetBytes gives four bytes; the level written next at index 22
            // overwrites the upper two of them.
            System.BitConverter.GetBytes(1).CopyTo(bytes, 20);
        } else {
#line 147
            System.BitConverter.GetBytes(0).CopyTo(bytes, 20);
        }
#line 148
        System.BitConverter.GetBytes(level).CopyTo(bytes, 22);
#line 150
        return bytes;
    }
}
internal class CounterRecord: BiffRecord {
#line 152
    internal CounterRecord(byte[] data): this(data, 0U) {
    }
#line 154
    internal CounterRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 156
    public ushort FirstCount {
#line 157
        get {
            return this.ReadUInt16(0);
        }
    }
#line 159
    public ushort SecondCount {
#line 160
        get {
            return this.ReadUInt16(2);
        }
    }
#line 162
    public ushort ThirdCount {
#line 163
        get {
            return this.ReadUInt16(4);
        }
    }
#line 165
    public ushort FourthCount {
#line 166
        get {
            return this.ReadUInt16(6);
        }
    }
#line 168
    public ushort FifthCount {
#line 169
        get {
            return this.ReadUInt16(8);
        }
    }
}
internal class EntryListRecord: BiffRecord {
#line 171
    internal EntryListRecord(byte[] data): this(data, 0U) {
    }
#line 173
    internal EntryListRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 175
    public ushort Identifier {
#line 176
        get {
            return this.ReadUInt16(0);
        }
    }
#line 179
    public bool HasExtra {
#line 180
        get {
            // Bit 0 of the word at offset 2 is the flag, and Priority takes the remaining 15 bits
            // of that word.
            return (this.ReadUInt16(2) & 1) == 1;
        }
    }
#line 182
    public ushort Priority {
#line 183
        get {
            // Shifting right by one drops the HasExtra bit. For example, a word of 7 gives
            // HasExtra true and Priority 3.
            return (ushort)(this.ReadUInt16(2) >> 1);
        }
    }
#line 186
    /// <summary>
    /// The range starts at offset 4 and fills the 8 bytes up to Tail at offset 12; list entries
    /// follow from offset 14.
    /// </summary>
    public CellRange2 Payload {
#line 187
        get {
            int position = 4;
#line 188
            return new CellRange2(this.data, this.End + position);
        }
    }
#line 190
    public ushort Tail {
#line 191
        get {
            return this.ReadUInt16(12);
        }
    }
#line 193
    /// <summary>
    /// Entries are 8 bytes apart from offset 14. Index 2, for example, starts at 14 + 16 = 30. No
    /// bound against the record length is checked here.
    /// </summary>
    public CellRange2 GetEntry(int index) {
#line 194
        int position = 14 + (index * 8);
#line 195
        return new CellRange2(this.data, this.End + position);
    }
}
internal class EmptyRecord: BiffRecord {
#line 197
    internal EmptyRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 199
    internal EmptyRecord(byte[] data): this(data, 0U) {
    }
}
internal class PairRecord: BiffRecord {
#line 201
    internal PairRecord(byte[] data): this(data, 0U) {
    }
#line 203
    internal PairRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 205
    public ushort MinimumValue {
#line 206
        get {
            return this.ReadUInt16(0);
        }
    }
#line 208
    public ushort MaximumValue {
#line 209
        get {
            return this.ReadUInt16(2);
        }
    }
}
internal class ParameterRecord: ModifiableRecord {
#line 211
    internal ParameterRecord(byte[] data): this(data, 0U) {
    }
#line 213
    internal ParameterRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 215
    /// <summary>
    /// Encodes one worksheet row segment as a record of type 90. The layout is last column byte,
    /// first column byte and 16-bit row, followed by one encoded value per column from first to
    /// last inclusive. The length and type are inserted in front only after the payload is
    /// complete, since the length must count every value.
    /// </summary>
    internal ParameterRecord(byte firstColumn, byte lastColumn, ushort row, Worksheet sheet) {
#line 216
        ByteBuffer2 buffer = new ByteBuffer2();
#line 217
        // The last column is stored before the first; ItemCount and DataOffset read these two
        // bytes back in that order.
        buffer.Add(lastColumn);
#line 219
        buffer.Add(firstColumn);
#line 220
        buffer.AddRange(System.BitConverter.GetBytes(row));
#line 221
        // The loop includes lastColumn. With first equal to last it encodes exactly one cell, and
        // with first greater than last it encodes none.
        for (int column = firstColumn; column <= lastColumn; column++) {
#line 222
            switch (sheet[row, column].Kind) {
            case CellKind.Blank:
#line 223
                buffer.AddRange(CellValueWriter.EncodeBlank());
#line 224
                break;
            case CellKind.Number:
            case CellKind.Rk:
#line 225
                buffer.AddRange(CellValueWriter.EncodeNumber(sheet[row, column].NumericValue));
#line 226
                break;
            case CellKind.LabelSst:
            case CellKind.Label:
#line 227
                buffer.AddRange(CellValueWriter.EncodeText(sheet[row, column].StringValue));
#line 228
                break;
            case CellKind.BoolErr:
#line 230
                // ToUpper returns a new string and its result is not kept, so the comparisons
                // below see the original value.
                sheet[row, column].StringValue.ToUpper();
#line 231
                // A stored value beginning with '#' is treated as an error code, and anything else
                // is encoded as a boolean.
                if (sheet[row, column].StringValue.Substring(0, 1) == "#") {
#line 232
                    buffer.AddRange(CellValueWriter.EncodeError(sheet[row, column].StringValue));
                } else {
#line 234
                    buffer.AddRange(CellValueWriter.EncodeBoolean(sheet[row, column].StringValue));
                }
#line 235
                break;
            case CellKind.Formula:
#line 237
                // A formula cell is encoded by its cached result type: 0 text, 1 boolean, 2 error,
                // 3 blank, and any other value as a number.
                switch (sheet[row, column].ResultType) {
                case 0:
#line 238
                    buffer.AddRange(CellValueWriter.EncodeText(sheet[row, column].StringValue));
#line 239
                    break;
                case 1:
#line 240
                    buffer.AddRange(CellValueWriter.EncodeBoolean(sheet[row, column].StringValue));
#line 241
                    break;
                case 2:
#line 242
                    buffer.AddRange(CellValueWriter.EncodeError(sheet[row, column].StringValue));
#line 243
                    break;
                case 3:
#line 244
                    buffer.AddRange(CellValueWriter.EncodeBlank());
#line 245
                    break;
                default:
#line 246
                    buffer.AddRange(CellValueWriter.EncodeNumber(sheet[row, column].NumericValue));
#line 247
                    break;
                }
#line 248
                break;
            // Cell kinds not listed append nothing, so that column adds no bytes to the payload.
            default:
#line 250
                break;
            }
        }
#line 253
        // Inserting the payload length first and then the type at index 0 leaves the final order
        // as type, length, payload. The length therefore covers only the payload.
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort)buffer.Length));
#line 255
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort)90));
#line 256
        this.data = buffer.ToArray();
    }
#line 258
    /// <summary>
    /// Same layout as the worksheet constructor, but each column's value comes already encoded and
    /// is appended in list order without checking it against the column span.
    /// </summary>
    internal ParameterRecord(byte firstColumn, byte lastColumn, ushort row, ByteArrayList values) {
#line 259
        ByteBuffer2 buffer = new ByteBuffer2();
#line 260
        buffer.Add(lastColumn);
#line 262
        buffer.Add(firstColumn);
#line 263
        buffer.AddRange(System.BitConverter.GetBytes(row));
#line 264
        for(int index = 0; index < values.Count; index++) {
#line 265
            buffer.AddRange(values[index]);
        }
#line 268
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort)buffer.Length));
#line 270
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort)90));
#line 271
        this.data = buffer.ToArray();
    }
#line 273
    /// <summary>
    /// Returns byte 0, which the constructors fill with the last column.
    /// </summary>
    public ushort ItemCount {
#line 274
        get {
            return this.ReadByte(0);
        }
    }
#line 276
    /// <summary>
    /// Returns byte 1, which the constructors fill with the first column.
    /// </summary>
    public ushort DataOffset {
#line 277
        get {
            return this.ReadByte(1);
        }
    }
#line 279
    public ushort TotalLength2 {
#line 280
        get {
            return this.ReadUInt16(2);
        }
    }
#line 282
    /// <summary>
    /// Returns the decoded value for a column index, or null when the index lies outside
    /// DataOffset..ItemCount. It walks the typed entries from the start, since entries differ in
    /// length, and stops at entry index − DataOffset. For example, with DataOffset 2, ItemCount 5
    /// and index 4, the target is the third entry. Results are null for blank, unknown or missing
    /// types, a double, a string, a bool, or a FormulaError.
    /// </summary>
    public object ReadValue(int index) {
#line 283
        if (index >= this.DataOffset) {
#line 284
            ushort itemCount = this.ItemCount;
#line 285
            if (index <= itemCount) {
#line 286
                // The walk starts four bytes past the record offset. The position is a ushort, so
                // each step is cast back to 16 bits.
                ushort position = ((ushort)(this.offset + 4));
                object value = null;
#line 288
                int target = index - this.DataOffset;
#line 287
                for (int current = 0; current <= (this.ItemCount - this.DataOffset); current++) {
#line 291
                    switch (this.data[position]) {
                    case 0:
#line 292
                        // Fixed-size entries take 9 bytes: one type byte and eight data bytes.
                        position += 9;
#line 293
                        value = null;
#line 294
                        break;
                    case 1:
#line 295
                        value = System.BitConverter.ToDouble(this.data, position + 1);
#line 296
                        position += 9;
#line 297
                        break;
                    case 2:
#line 298
                        // Text entries have variable length. In the modifiable form the string
                        // record's EndOffset says how far to advance. Otherwise a one-byte length
                        // read at offset 2 sets both the string length and the step.
                        if (this.IsModifiable) {
#line 299
                            ValueRecord2 record = new ValueRecord2(this.data, position + 1U);
#line 300
                            value = record.Text;
#line 301
                            position += (ushort)(record.EndOffset + 1U);
#line 302
                        } else {
#line 304
                            ushort length = this.ReadByte(2);
#line 305
                            value = System.Text.Encoding.Default.GetString(this.data, this.offset + 3, length);
#line 306
                            position += (ushort)(length + 1);
                        }
#line 307
                        break;
                    case 4:
#line 309
                        // Any non-zero byte after the type byte reads as true.
                        if (this.data[position + 1] == 0) {
#line 310
                            value = false;
                        } else {
#line 312
                            value = true;
                        }
#line 313
                        position += 9;
#line 314
                        break;
                    case 16:
#line 315
                        value = (FormulaError)this.data[position + 1];
#line 316
                        position += 9;
#line 317
                        break;
                    default:
#line 319
                        value = null;
#line 320
                        position += 9;
#line 321
                        break;
                    }
#line 289
                    // The target check runs after each entry is decoded, so every earlier entry is
                    // still parsed to reach the right position.
                    if (current == target) {
#line 324
                        return value;
                    }
                }
            }
        }
#line 327
        return null;
    }
}
internal class SignalRecord: BiffRecord {
#line 329
    internal SignalRecord(byte[] data): this(data, 0U) {
    }
#line 331
    internal SignalRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 333
    public ushort Channel {
#line 334
        get {
            return this.ReadUInt16(0);
        }
    }
#line 336
    /// <summary>
    /// Builds a 6-byte record whose whole payload is the 16-bit channel value, read back by Channel
    /// at offset 0.
    /// </summary>
    public static byte[] CreateSignalBytes(ushort channel) {
#line 337
        int length = 2;
#line 338
        byte[] bytes = new byte[length + 4];
#line 339
        System.BitConverter.GetBytes((ushort)4124).CopyTo(bytes, 0);
#line 340
        byte[] lengthBytes = System.BitConverter.GetBytes((ushort)length);
#line 341
        lengthBytes.CopyTo(bytes, 2);
#line 343
        System.BitConverter.GetBytes(channel).CopyTo(bytes, 4);
#line 344
        return bytes;
    }
}
internal class ResetRecord: BiffRecord {
#line 346
    internal ResetRecord(byte[] data): this(data, 0U) {
    }
#line 348
    internal ResetRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 350
    /// <summary>
    /// Returns a 14-byte record with only the header filled; all ten payload bytes stay zero.
    /// </summary>
    public static byte[] CreateResetBytes() {
#line 351
        int length = 10;
#line 352
        byte[] bytes = new byte[length + 4];
#line 354
        System.BitConverter.GetBytes((ushort)4130).CopyTo(bytes, 0);
#line 355
        System.BitConverter.GetBytes((ushort)length).CopyTo(bytes, 2);
#line 357
        return bytes;
    }
}
internal class RangeRecord2: BiffRecord {
#line 359
    internal RangeRecord2(byte[] data): this(data, 0U) {
    }
#line 361
    internal RangeRecord2(byte[] data, uint offset): base(data, offset) {
    }
#line 363
    public ushort LowerBound {
#line 364
        get {
            return this.ReadUInt16(0);
        }
    }
#line 366
    public ushort UpperBound {
#line 367
        get {
            return this.ReadUInt16(2);
        }
    }
#line 369
    public ushort Step {
#line 370
        get {
            return this.ReadUInt16(4);
        }
    }
#line 372
    /// <summary>
    /// Uses 65535 as the lower bound and the same value for both upper bound and step.
    /// </summary>
    public static byte[] CreateDefaultRangeBytes(ushort value) {
#line 373
        return RangeRecord2.CreateRangeBytes(65535, value, value);
    }
#line 375
    /// <summary>
    /// Writes the three bounds at payload offsets 0, 2 and 4, matching the getters, then a zero
    /// word that fills the 8-byte payload.
    /// </summary>
    public static byte[] CreateRangeBytes(ushort lowerBound, ushort upperBound, ushort step) {
#line 376
        int length = 8;
#line 377
        byte[] bytes = new byte[length + 4];
#line 378
        System.BitConverter.GetBytes((ushort)4102).CopyTo(bytes, 0);
#line 379
        byte[] lengthBytes = System.BitConverter.GetBytes((ushort)length);
#line 380
        lengthBytes.CopyTo(bytes, 2);
#line 382
        System.BitConverter.GetBytes(lowerBound).CopyTo(bytes, 4);
#line 383
        System.BitConverter.GetBytes(upperBound).CopyTo(bytes, 6);
#line 384
        System.BitConverter.GetBytes(step).CopyTo(bytes, 8);
#line 385
        System.BitConverter.GetBytes((ushort)0).CopyTo(bytes, 10);
#line 386
        return bytes;
    }
}
internal class FlagOnlyRecord: BiffRecord {
#line 388
    internal FlagOnlyRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 390
    internal FlagOnlyRecord(byte[] data): this(data, 0U) {
    }
#line 392
    public bool IsSet {
#line 393
        get {
            // Only a word equal to exactly 1 reads as set.
            return this.ReadUInt16(0) == 1;
        }
    }
}
internal class OffsetTableRecord: BiffRecord {
#line 395
    internal OffsetTableRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 397
    internal OffsetTableRecord(byte[] data): this(data, 0U) {
    }
#line 399
    /// <summary>
    /// Subtracts the 32-bit value at offset 0 from the record's Start, so the result is negative
    /// when that stored value exceeds Start.
    /// </summary>
    public int DataLength {
#line 400
        get {
            return this.Start - this.ReadInt32(0);
        }
    }
#line 402
    /// <summary>
    /// Each 16-bit value at offsets 4, 8, 12… below PayloadLength is shifted by DataLength + 20.
    /// For example, Start 1000 with a stored 600 gives a base of 420, so an entry of 30 becomes
    /// 450. Only the low two bytes of each 4-byte slot are read, and an empty payload past offset 4
    /// yields an empty array.
    /// </summary>
    public uint[] Offsets {
#line 403
        get {
            int baseOffset = this.DataLength + 20;
#line 404
            UintBuffer offsets = new UintBuffer();
#line 405
            for (int position = 4; position < this.PayloadLength; position += 4) {
#line 406
                offsets.Add(((uint)(baseOffset + this.ReadUInt16(position))));
            }
#line 409
            return offsets.ToArray();
        }
    }
}
internal class SizeRecord: BiffRecord {
#line 411
    internal SizeRecord(byte[] data): this(data, 0U) {
    }
#line 413
    internal SizeRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 415
    public ushort Tag {
#line 416
        get {
            return this.ReadUInt16(2);
        }
    }
}
internal class KindRecord: BiffRecord {
#line 418
    internal KindRecord(byte[] data): this(data, 0U) {
    }
#line 420
    internal KindRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 422
    /// <summary>
    /// Reads a single byte. The writer stores a 16-bit kind, so only its low byte is seen here on a
    /// little-endian platform.
    /// </summary>
    public byte Category {
#line 423
        get {
            return this.ReadByte(0);
        }
    }
#line 425
    public static byte[] CreateKindBytes(ushort kind) {
#line 426
        int length = 2;
#line 427
        byte[] bytes = new byte[length + 4];
#line 428
        System.BitConverter.GetBytes((ushort)4132).CopyTo(bytes, 0);
#line 429
        byte[] lengthBytes = System.BitConverter.GetBytes((ushort)length);
#line 430
        lengthBytes.CopyTo(bytes, 2);
#line 432
        System.BitConverter.GetBytes(kind).CopyTo(bytes, 4);
#line 433
        return bytes;
    }
}
internal class IdRecord: BiffRecord {
#line 435
    internal IdRecord(byte[] data): this(data, 0U) {
    }
#line 437
    internal IdRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 439
    public ushort Sequence {
#line 440
        get {
            return this.ReadUInt16(0);
        }
    }
}
internal class LocationRecord: ModifiableRecord {
#line 442
    internal LocationRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 444
    internal LocationRecord(byte[] data): this(data, 0U) {
    }
#line 446
    /// <summary>
    /// Field widths depend on IsModifiable. The non-modifiable form packs four 16-bit fields at
    /// offsets 0, 2, 4 and 6. The modifiable form uses 32-bit Address and Span at 0 and 4, followed
    /// by 16-bit fields at 8 and 10.
    /// </summary>
    public uint Address {
#line 447
        get {
            if(this.IsModifiable == false) {
                return this.ReadUInt16(0);
            } else {
                return this.ReadUInt32(0);
            }
        }
    }
#line 448
    public uint Span {
#line 449
        get {
            if(this.IsModifiable == false) {
                return this.ReadUInt16(2);
            } else {
                return this.ReadUInt32(4);
            }
        }
    }
#line 450
    public ushort Attribute {
#line 451
        get {
            if(this.IsModifiable == false) {
                return this.ReadUInt16(4);
            } else {
                return this.ReadUInt16(8);
            }
        }
    }
#line 452
    public ushort Extension {
#line 453
        get {
            if(this.IsModifiable == false) {
                return this.ReadUInt16(6);
            } else {
                return this.ReadUInt16(10);
            }
        }
    }
#line 455
    /// <summary>
    /// Always writes the wide layout: 32-bit address and span, then the two 16-bit fields. That
    /// fills payload bytes 0–11, and the last two of the 14 declared bytes stay zero.
    /// </summary>
    public static byte[] CreateLocationBytes(uint address, uint span, ushort attribute, ushort extension) {
#line 456
        int length = 14;
#line 457
        byte[] bytes = new byte[length + 4];
#line 458
        System.BitConverter.GetBytes((ushort)512).CopyTo(bytes, 0);
#line 459
        byte[] lengthBytes = System.BitConverter.GetBytes((ushort)length);
#line 460
        lengthBytes.CopyTo(bytes, 2);
#line 463
        System.BitConverter.GetBytes(address).CopyTo(bytes, 4);
#line 464
        System.BitConverter.GetBytes(span).CopyTo(bytes, 8);
#line 465
        System.BitConverter.GetBytes(attribute).CopyTo(bytes, 12);
#line 466
        System.BitConverter.GetBytes(extension).CopyTo(bytes, 14);
#line 470
        return bytes;
    }
}
internal class CodeRecord: BiffRecord {
#line 472
    internal CodeRecord(byte[] data): this(data, 0U) {
    }
#line 474
    internal CodeRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 476
    public short Status {
#line 477
        get {
            return this.ReadInt16(0);
        }
    }
#line 479
    public static byte[] CreateCodeBytes() {
#line 480
        int length = 2;
#line 481
        byte[] bytes = new byte[length + 4];
#line 482
        System.BitConverter.GetBytes((ushort)4157).CopyTo(bytes, 0);
#line 483
        byte[] lengthBytes = System.BitConverter.GetBytes((ushort)length);
#line 484
        lengthBytes.CopyTo(bytes, 2);
#line 486
        // The payload is always the fixed value 150.
        System.BitConverter.GetBytes((ushort)150).CopyTo(bytes, 4);
#line 488
        return bytes;
    }
}
internal class DescriptorRecord: BiffRecord {
#line 490
    internal DescriptorRecord(byte[] data): this(data, 0U) {
    }
#line 492
    internal DescriptorRecord(byte[] data, uint offset): base(data, offset) {
    }
#line 494
    /// <summary>
    /// Builds a DataValidation from the decoded fields. The +1 on the two enum casts undoes the −1
    /// that CreateDescriptorBytes applies when packing them. Ranges are read only while a full
    /// 8-byte entry fits inside PayloadLength, so a short record yields fewer ranges than
    /// EntryCount. The first range's top-left cell, or 0,0 when there is none, is passed to the
    /// formula parser to shift relative references in both formula blobs.
    /// </summary>
    public DataValidation ToDescriptor(Workbook workbook) {
#line 495
        DataValidation validation = new DataValidation(((EncodingKind)this.Format), ((ErrorStyleKind)(this.Encoding + 1)), ((ValueKind)(this.Channel + 1)));
#line 496
        validation.Workbook = workbook;
#line 497
        validation.Style = ((StyleKind)this.Resolution);
#line 498
        validation.AllowBlank = this.IsLocked;
#line 499
        validation.SuppressDropDown = this.IsHidden;
#line 500
        validation.ShowPrompt = this.IsPrimary;
#line 501
        validation.ShowError = this.IsSecondary;
#line 502
        validation.PromptTitle = this.FirstName;
#line 503
        validation.ErrorTitle = this.SecondName;
#line 504
        validation.PromptText = this.ThirdName;
#line 505
        validation.ErrorText = this.FourthName;
#line 506
        ushort entryCount = this.EntryCount;
        // Offset of the first range entry: the four string sizes and both blob sizes, plus 10
        // bytes for the flags word, the two 2-byte extras after each blob size and the entry
        // count.
        int firstEntry = 4 + this.FirstNameSize + this.SecondSize + this.ThirdSize + this.FourthSize + this.FirstBlobSize + this.SecondBlobSize + 10;
        CellRange2Collection ranges = new CellRange2Collection(entryCount);
#line 507
        for (int index = 0; index < entryCount && firstEntry + ((index + 1) * 8) <= this.PayloadLength; index++) {
#line 508
            ranges.Add(this.GetEntry(index));
        }
#line 510
        validation.Ranges = ranges;
        uint firstRow = 0;
        uint firstColumn = 0;
        if (ranges.Count > 0) {
            firstRow = ((uint)ranges[0].FirstRow);
            firstColumn = ((uint)ranges[0].FirstColumn);
        }
#line 511
        validation.FirstFormula = FormulaParser.ShiftRelativeRefsBytes(this.FirstBlob, firstRow, firstColumn);
#line 512
        validation.SecondFormula = FormulaParser.ShiftRelativeRefsBytes(this.SecondBlob, firstRow, firstColumn);
#line 513
        return validation;
    }
#line 515
    public byte Format {
#line 516
        get {
            // Bits 0–3 of the flags word, where the writer stores the validation kind.
            return ((byte)(this.ReadUInt16(0) & 15));
        }
    }
#line 518
    public ushort Encoding {
#line 519
        get {
            // Bits 4–6, where the writer stores ErrorStyle − 1.
            return ((ushort)((this.ReadUInt16(0) & 112) >> 4));
        }
    }
#line 521
    public bool HasHeader {
#line 522
        get {
            return (this.ReadUInt16(0) & 128) == 128;
        }
    }
#line 524
    public bool IsLocked {
#line 525
        get {
            return (this.ReadUInt16(0) & 256) == 256;
        }
    }
#line 527
    public bool IsHidden {
#line 528
        get {
            return (this.ReadUInt16(0) & 512) == 512;
        }
    }
#line 530
    public ushort Resolution {
#line 531
        get {
            // Bits 10–17 of the 32-bit flags, where the writer stores Style shifted left by 10.
            return ((ushort)((this.ReadUInt32(0) & 0x3fc00) >> 10));
        }
    }
#line 533
    public bool IsPrimary {
#line 534
        get {
            // Bit 2 of the upper word is bit 18 of the flags (262144), which the writer sets for
            // ShowPrompt; bit 3 is bit 19 (524288) for ShowError.
            return (this.ReadUInt16(2) & 4) == 4;
        }
    }
#line 536
    public bool IsSecondary {
#line 537
        get {
            return (this.ReadUInt16(2) & 8) == 8;
        }
    }
#line 539
    public ushort Channel {
#line 540
        get {
            // Bits 4–7 of the upper word are flag bits 20–23, where the writer stores Comparison −
            // 1.
            return ((ushort)((this.ReadUInt16(2) & 240) >> 4));
        }
    }
#line 542
    /// <summary>
    /// Size of the first string in bytes: its 16-bit character count plus 3 for the count and one
    /// option byte, doubled when bit 0 of the option byte marks two-byte characters. For example, a
    /// count of 5 gives 8 bytes, or 13 with the bit set.
    /// </summary>
    public ushort FirstNameSize {
#line 543
        get {
            ushort length = this.ReadUInt16(4);
#line 544
            return ((ushort)((((this.ReadByte(6) & 1) == 1)? (length * 2U): length) + 3));
        }
    }
#line 546
    public string FirstName {
#line 547
        get {
            return StringCodec.ReadDisplayString(this.data, this.End + 4);
        }
    }
#line 549
    /// <summary>
    /// Each later string starts where the previous one ends, so its size getter adds up all earlier
    /// sizes; the third and fourth repeat the pattern with one more term.
    /// </summary>
    public ushort SecondSize {
#line 550
        get {
            ushort length = this.ReadUInt16(4 + this.FirstNameSize);
#line 551
            return ((ushort)((((this.ReadByte(6 + this.FirstNameSize) & 1) == 1)? (length * 2U): length) + 3));
        }
    }
#line 553
    public string SecondName {
#line 554
        get {
            return StringCodec.ReadDisplayString(this.data, this.End + 4 + this.FirstNameSize);
        }
    }
#line 556
    public ushort ThirdSize {
#line 557
        get {
            ushort length = this.ReadUInt16(4 + this.FirstNameSize + this.SecondSize);
#line 558
            return ((ushort)((((this.ReadByte(6 + this.FirstNameSize + this.SecondSize) & 1) == 1)? (length * 2U): length) + 3));
        }
    }
#line 560
    public string ThirdName {
#line 561
        get {
            return StringCodec.ReadDisplayString(this.data, this.End + 4 + this.FirstNameSize + this.SecondSize);
        }
    }
#line 563
    public ushort FourthSize {
#line 564
        get {
            ushort length = this.ReadUInt16(4 + this.FirstNameSize + this.SecondSize + this.ThirdSize);
#line 565
            return ((ushort)((((this.ReadByte(6 + this.FirstNameSize + this.SecondSize + this.ThirdSize) & 1) == 1)? (length * 2U): length) + 3));
        }
    }
#line 567
    public string FourthName {
#line 568
        get {
            return StringCodec.ReadDisplayString(this.data, this.End + 4 + this.FirstNameSize + this.SecondSize + this.ThirdSize);
        }
    }
#line 570
    /// <summary>
    /// The formula blob's 16-bit size sits right after the four strings.
    /// </summary>
    public ushort FirstBlobSize {
#line 571
        get {
            return this.ReadUInt16(4 + this.FirstNameSize + this.SecondSize + this.ThirdSize + this.FourthSize);
        }
    }
#line 573
    /// <summary>
    /// Returns the blob in the form the writer accepts: its 2-byte size followed by its bytes. The
    /// two bytes that sit between size and data in the record are skipped, which is why the data
    /// starts 4 bytes past the size field.
    /// </summary>
    public byte[] FirstBlob {
#line 574
        get {
            int position = 4 + this.FirstNameSize + this.SecondSize + this.ThirdSize + this.FourthSize + 4;
#line 575
            ushort length = this.FirstBlobSize;
#line 576
            ByteBuffer2 buffer = new ByteBuffer2();
#line 577
            buffer.AddRange(System.BitConverter.GetBytes(length));
#line 578
            buffer.AddRange(this.ReadBytes(position, length));
#line 579
            return buffer.ToArray();
        }
    }
#line 581
    /// <summary>
    /// Starts 4 bytes after the first blob's data: its size field plus the two skipped bytes.
    /// </summary>
    public ushort SecondBlobSize {
#line 582
        get {
            return this.ReadUInt16(4 + this.FirstNameSize + this.SecondSize + this.ThirdSize + this.FourthSize + this.FirstBlobSize + 4);
        }
    }
#line 584
    public byte[] SecondBlob {
#line 585
        get {
            int position = 4 + this.FirstNameSize + this.SecondSize + this.ThirdSize + this.FourthSize + this.FirstBlobSize + 8;
#line 586
            ushort length = this.SecondBlobSize;
#line 587
            ByteBuffer2 buffer = new ByteBuffer2();
#line 588
            buffer.AddRange(System.BitConverter.GetBytes(length));
#line 589
            buffer.AddRange(this.ReadBytes(position, length));
#line 590
            return buffer.ToArray();
        }
    }
#line 592
    public ushort EntryCount {
#line 593
        get {
            return this.ReadUInt16(4 + this.FirstNameSize + this.SecondSize + this.ThirdSize + this.FourthSize + this.FirstBlobSize + this.SecondBlobSize + 8);
        }
    }
#line 595
    public CellRange2 GetEntry(int index) {
#line 596
        int position = 4 + this.FirstNameSize + this.SecondSize + this.ThirdSize + this.FourthSize + this.FirstBlobSize + this.SecondBlobSize + 10 + (index * 8);
#line 597
        return new CellRange2(this.data, this.End + position);
    }
#line 599
    /// <summary>
    /// Serializes a validation as a record of type 446. It packs one 32-bit flags word, then four
    /// strings, two formulas, the range count and each range. Titles are cut to 32 characters and
    /// texts to 255, and a null or empty string is replaced by a fixed resource string. The length
    /// and type are inserted in front last, so the length counts only the payload.
    /// </summary>
    public static byte[] CreateDescriptorBytes(DataValidation validation, Workbook workbook) {
#line 600
        ByteBuffer2 buffer = new ByteBuffer2();
#line 601
        int flags = ((byte)validation.Kind);
#line 602
        flags = flags | (((byte)validation.ErrorStyle) - 1) << 4;
#line 603
        if (validation.AllowBlank) {
#line 604
            flags = flags | 256;
        }
#line 605
        if (validation.SuppressDropDown) {
#line 606
            flags = flags | 512;
        }
#line 607
        flags = flags | ((byte)validation.Style << 10);
#line 608
        if (validation.ShowPrompt) {
#line 609
            flags = flags | 262144;
        }
#line 610
        if (validation.ShowError) {
#line 611
            flags = flags | 524288;
        }
#line 612
        // The comparison operator goes in bits 20 and up, stored minus one as with ErrorStyle.
        flags = flags | (((byte)validation.Comparison) - 1) << 20;
#line 614
        buffer.AddRange(System.BitConverter.GetBytes(((uint)flags)));
#line 616
        string promptTitle;
        if (validation.PromptTitle != null && validation.PromptTitle != string.Empty) {
#line 617
            if (validation.PromptTitle.Length > 32) {
#line 618
                promptTitle = validation.PromptTitle.Substring(0, 32);
            } else {
#line 620
                promptTitle = validation.PromptTitle;
            }
        } else {
#line 622
            promptTitle = ResourceStrings.DecodeString("", 58809);
        }
#line 623
        buffer.AddRange(StringCodec.EncodeWordString(promptTitle));
        string errorTitle;
#line 625
        if (validation.ErrorTitle != null && validation.ErrorTitle != string.Empty) {
#line 626
            if (validation.ErrorTitle.Length > 32) {
#line 627
                errorTitle = validation.ErrorTitle.Substring(0, 32);
            } else {
#line 629
                errorTitle = validation.ErrorTitle;
            }
        } else {
#line 631
            errorTitle = ResourceStrings.DecodeString("", 58809);
        }
#line 632
        buffer.AddRange(StringCodec.EncodeWordString(errorTitle));
        string promptText;
#line 633
        if (validation.PromptText != null && validation.PromptText != string.Empty) {
#line 634
            if (validation.PromptText.Length > 255) {
#line 635
                promptText = validation.PromptText.Substring(0, 255);
            } else {
#line 637
                promptText = validation.PromptText;
            }
        } else {
#line 639
            promptText = ResourceStrings.DecodeString("", 58809);
        }
#line 640
        buffer.AddRange(StringCodec.EncodeWordString(promptText));
        string errorText;
#line 641
        if (validation.ErrorText != null && validation.ErrorText != string.Empty) {
#line 642
            if (validation.ErrorText.Length > 255) {
#line 643
                errorText = validation.ErrorText.Substring(0, 255);
            } else {
#line 645
                errorText = validation.ErrorText;
            }
        } else {
#line 647
            errorText = ResourceStrings.DecodeString("", 58809);
        }
#line 648
        buffer.AddRange(StringCodec.EncodeWordString(errorText));
#line 649
        if (validation.FirstFormula != null && validation.FirstFormula.Length != 0) {
#line 650
            ByteBuffer2 firstFormula = new ByteBuffer2();
#line 651
            firstFormula.AddRange(validation.FirstFormula);
#line 652
            // The formula arrives as size plus data. Inserting two zero bytes after the size
            // rebuilds the record layout that FirstBlob skips when reading.
            firstFormula.InsertRange(2, new byte[]{0, 0
            });
#line 653
            buffer.AddRange(firstFormula.ToArray());
        } else {
#line 655
            // The constant's low 16 bits are zero, so a reader sees a formula size of 0; the four
            // bytes take the place of size plus the two extra bytes.
            buffer.AddRange(System.BitConverter.GetBytes(2097152));
        }
#line 656
        if (validation.SecondFormula != null && validation.SecondFormula.Length != 0) {
#line 657
            ByteBuffer2 secondFormula = new ByteBuffer2();
#line 658
            secondFormula.AddRange(validation.SecondFormula);
#line 659
            secondFormula.InsertRange(2, new byte[]{0, 0
            });
#line 660
            buffer.AddRange(secondFormula.ToArray());
        } else {
#line 662
            buffer.AddRange(System.BitConverter.GetBytes(2097152));
        }
#line 663
        // The range count is cast to ushort, so more than 65535 ranges would wrap the stored
        // count.
        buffer.AddRange(System.BitConverter.GetBytes(((ushort)validation.Ranges.Count)));
#line 664
        for (int index = 0; index < validation.Ranges.Count; index++) {
#line 665
            buffer.AddRange(validation.Ranges[index].ToBytes());
        }
#line 666
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort)buffer.Length));
#line 667
        buffer.InsertRange(0, System.BitConverter.GetBytes((ushort)446));
#line 668
        return buffer.ToArray();
    }
}
