/*
 * Base token over a shared byte buffer: each instance keeps the array, the offset of its first
 * byte and its byte length, and takes its kind from that first byte. ParseToken reads the byte at
 * an offset and picks a subclass to decode the bytes from there. Codes it does not list yield a
 * plain one-byte token. The read helpers and ToBytes all work relative to Offset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal class Token3
{
  /// <summary>
  /// The buffer constructor keeps the caller's array itself rather than a copy, while the kind-only
  /// constructor leaves this null.
  /// </summary>
  protected byte[] Data;
  protected ushort Offset;
  protected Priority Extension;
  internal Key RecordKind;
  /// <summary>
  /// Number of bytes the token occupies from Offset; it defaults to 1, and ToBytes copies exactly
  /// this many.
  /// </summary>
  protected ushort Size = 1;

  internal Token3(byte kind)
  {
    this.Offset = 0;
    this.RecordKind = (Key) kind;
  }

  protected Token3(byte[] data, ushort offset)
  {
    this.Data = data;
    this.Offset = offset;
    this.RecordKind = (Key) data[Offset];
  }

  /// <summary>
  /// Dispatches on the byte at offset. From 32 upward, each class takes three codes that differ by
  /// 32, such as 37, 69 and 101. Codes absent from the switch, such as 0, 26, 27 and 40, return a
  /// base Token3.
  /// </summary>
  public static Token3 ParseToken(byte[] data, ushort offset)
  {
    switch (data[offset])
    {
      case 1:
        return new RangeIndexToken(data, offset);
      case 2:
        return new ExtendedRangeIndexToken(data, offset);
      case 3:
        return new ConstantOp(data, offset);
      case 4:
        return new IdentityOp(data, offset);
      case 5:
        return new ReferenceOp(data, offset);
      case 6:
        return new ArrayOp(data, offset);
      case 7:
        return new NegateOp(data, offset);
      case 8:
        return new ConcatOperatorToken(data, offset);
      case 9:
        return new GreaterThanOp(data, offset);
      case 10:
        return new GreaterOrEqualOp(data, offset);
      case 11:
        return new EqualOp(data, offset);
      case 12:
        return new LessOrEqualOp(data, offset);
      case 13:
        return new LessThanOp(data, offset);
      case 14:
        return new NotEqualOp(data, offset);
      case 15:
        return new CombineOperation(data, offset);
      case 16:
        return new OperandList(data, offset);
      case 17:
        return new AggregateOperation(data, offset);
      case 18:
        return new IdentityOperator(data, offset);
      case 19:
        return new NegateOperator(data, offset);
      case 20:
        return new PercentRecord3(data, offset);
      case 21:
        return new EndRecord2(data, offset);
      case 22:
        return new EmptyRecord3(data, offset);
      case 23:
        return new TextRecord4(data, offset);
      case 24:
        return new DataRecord2(data, offset);
      case 25:
        return new ReferenceFlagsToken(data, offset);
      case 28:
        return new ErrorToken(data, offset);
      case 29:
        return new BoolToken(data, offset);
      case 30:
        return new IntegerToken(data, offset);
      case 31:
        return new NumberRecord(data, offset);
      case 32:
      case 64:
      case 96:
        return new ArrayConstantToken(data, offset);
      case 33:
      case 65:
      case 97:
        return new FunctionIndexToken(data, offset);
      case 34:
      case 66:
      case 98:
        return new RelativeReferenceToken(data, offset);
      case 35:
      case 67:
      case 99:
        return new ShortRecord(data, offset);
      case 36:
      case 68:
      case 100:
        return new RangeEntry(data, offset);
      case 37:
      case 69:
      case 101:
        return new AreaToken(data, offset);
      case 38:
      case 70:
      case 102:
        return new LinkRecord(data, offset);
      case 39:
      case 71:
      case 103:
        return new CommandRecord(data, offset);
      case 41:
      case 73:
      case 105:
        return new ReferenceRecord(data, offset);
      case 42:
      case 74:
      case 106:
        return new MarkerRecord4(data, offset);
      case 43:
      case 75:
      case 107:
        return new NilToken(data, offset);
      case 44:
      case 76:
      case 108:
        return new PlainRangeEntry(data, offset);
      case 45:
      case 77:
      case 109:
        return new ValueAreaToken(data, offset);
      case 57:
      case 89:
      case 121:
        return new RangeRecord3(data, offset);
      case 58:
      case 90:
      case 122:
        return new MultiRangeEntry(data, offset);
      case 59:
      case 91:
      case 123:
        return new AreaReferenceToken(data, offset);
      case 60:
      case 92:
      case 124:
        return new LabelRecord2(data, offset);
      case 61:
      case 93:
      case 125:
        return new TableReferenceToken(data, offset);
      default:
        return new Token3(data, offset);
    }
  }

  public ushort Length
  {
    get
    {
      return this.Size;
    }
  }

  public Key Kind
  {
    get
    {
      return this.RecordKind;
    }
    // Also writes the kind into the first byte, so Data must be set; on a token built with the
    // kind-only constructor this throws unless a subclass has assigned Data, as AreaToken does.
    set
    {
      this.RecordKind = value;
      this.Data[Offset] = (byte) value;
    }
  }

  public Priority ExtensionInfo
  {
    get
    {
      return this.Extension;
    }
  }

  public byte ReadByte(int position)
  {
    return Buffer.GetByte(Data, Offset + position);
  }

  /// <summary>
  /// Positions passed to the read helpers count from Offset, not from the start of Data.
  /// </summary>
  public uint ReadUInt16(ushort position)
  {
    return BitConverter.ToUInt16(this.Data, Offset + position);
  }

  public uint ReadUInt32(ushort position)
  {
    return BitConverter.ToUInt32(this.Data, Offset + position);
  }

  public double ReadDouble(ushort position)
  {
    return BitConverter.ToDouble(this.Data, Offset + position);
  }

  /// <summary>
  /// Returns a fresh copy of Size bytes from Offset, so changing the result does not touch the
  /// shared buffer.
  /// </summary>
  public virtual byte[] ToBytes()
  {
    byte[] bytes = new byte[Size];
    Buffer.BlockCopy(Data, Offset, bytes, 0, Size);
    return bytes;
  }

  public ByteBuffer2 ToBuffer()
  {
    ByteBuffer2 buffer = new ByteBuffer2();
    buffer.AddRange(this.ToBytes());
    return buffer;
  }

  /// <summary>
  /// The locale is ignored; tokens render as ToString() unless a subclass overrides this.
  /// </summary>
  public virtual string ToString(CultureInfo Locale)
  {
    return this.ToString();
  }
}
