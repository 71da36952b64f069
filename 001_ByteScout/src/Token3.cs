using System;
using System.Collections.Generic;
using System.Globalization;

internal class Token3
{
  protected byte[] Data;
  protected ushort Offset;
  protected Priority Extension;
  internal Key RecordKind;
  protected ushort Size = (ushort) 1;

  internal Token3(byte kind)
  {
    this.Offset = (ushort) 0;
    this.RecordKind = (Key) kind;
  }

  protected Token3(byte[] data, ushort offset)
  {
    this.Data = data;
    this.Offset = offset;
    this.RecordKind = (Key) data[(int) this.Offset];
  }

  public static Token3 ParseToken(byte[] data, ushort offset)
  {
    switch (data[(int) offset])
    {
      case 1:
        return (Token3) new RangeIndexToken(data, offset);
      case 2:
        return (Token3) new ExtendedRangeIndexToken(data, offset);
      case 3:
        return (Token3) new ConstantOp(data, offset);
      case 4:
        return (Token3) new IdentityOp(data, offset);
      case 5:
        return (Token3) new ReferenceOp(data, offset);
      case 6:
        return (Token3) new ArrayOp(data, offset);
      case 7:
        return (Token3) new NegateOp(data, offset);
      case 8:
        return (Token3) new ConcatOperatorToken(data, offset);
      case 9:
        return (Token3) new GreaterThanOp(data, offset);
      case 10:
        return (Token3) new GreaterOrEqualOp(data, offset);
      case 11:
        return (Token3) new EqualOp(data, offset);
      case 12:
        return (Token3) new LessOrEqualOp(data, offset);
      case 13:
        return (Token3) new LessThanOp(data, offset);
      case 14:
        return (Token3) new NotEqualOp(data, offset);
      case 15:
        return (Token3) new CombineOperation(data, offset);
      case 16:
        return (Token3) new OperandList(data, offset);
      case 17:
        return (Token3) new AggregateOperation(data, offset);
      case 18:
        return (Token3) new IdentityOperator(data, offset);
      case 19:
        return (Token3) new NegateOperator(data, offset);
      case 20:
        return (Token3) new PercentRecord3(data, offset);
      case 21:
        return (Token3) new EndRecord2(data, offset);
      case 22:
        return (Token3) new EmptyRecord3(data, offset);
      case 23:
        return (Token3) new TextRecord4(data, offset);
      case 24:
        return (Token3) new DataRecord2(data, offset);
      case 25:
        return (Token3) new ReferenceFlagsToken(data, offset);
      case 28:
        return (Token3) new ErrorToken(data, offset);
      case 29:
        return (Token3) new BoolToken(data, offset);
      case 30:
        return (Token3) new IntegerToken(data, offset);
      case 31:
        return (Token3) new NumberRecord(data, offset);
      case 32:
      case 64:
      case 96:
        return (Token3) new ArrayConstantToken(data, offset);
      case 33:
      case 65:
      case 97:
        return (Token3) new FunctionIndexToken(data, offset);
      case 34:
      case 66:
      case 98:
        return (Token3) new RelativeReferenceToken(data, offset);
      case 35:
      case 67:
      case 99:
        return (Token3) new ShortRecord(data, offset);
      case 36:
      case 68:
      case 100:
        return (Token3) new RangeEntry(data, offset);
      case 37:
      case 69:
      case 101:
        return (Token3) new AreaToken(data, offset);
      case 38:
      case 70:
      case 102:
        return (Token3) new LinkRecord(data, offset);
      case 39:
      case 71:
      case 103:
        return (Token3) new CommandRecord(data, offset);
      case 41:
      case 73:
      case 105:
        return (Token3) new ReferenceRecord(data, offset);
      case 42:
      case 74:
      case 106:
        return (Token3) new MarkerRecord4(data, offset);
      case 43:
      case 75:
      case 107:
        return (Token3) new NilToken(data, offset);
      case 44:
      case 76:
      case 108:
        return (Token3) new PlainRangeEntry(data, offset);
      case 45:
      case 77:
      case 109:
        return (Token3) new ValueAreaToken(data, offset);
      case 57:
      case 89:
      case 121:
        return (Token3) new RangeRecord3(data, offset);
      case 58:
      case 90:
      case 122:
        return (Token3) new MultiRangeEntry(data, offset);
      case 59:
      case 91:
      case 123:
        return (Token3) new AreaReferenceToken(data, offset);
      case 60:
      case 92:
      case 124:
        return (Token3) new LabelRecord2(data, offset);
      case 61:
      case 93:
      case 125:
        return (Token3) new TableReferenceToken(data, offset);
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
    set
    {
      this.RecordKind = value;
      this.Data[(int) this.Offset] = (byte) value;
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
    return Buffer.GetByte((Array) this.Data, (int) this.Offset + position);
  }

  public uint ReadUInt16(ushort position)
  {
    return (uint) BitConverter.ToUInt16(this.Data, (int) this.Offset + (int) position);
  }

  public uint ReadUInt32(ushort position)
  {
    return BitConverter.ToUInt32(this.Data, (int) this.Offset + (int) position);
  }

  public double ReadDouble(ushort position)
  {
    return BitConverter.ToDouble(this.Data, (int) this.Offset + (int) position);
  }

  public virtual byte[] ToBytes()
  {
    byte[] bytes = new byte[(int) this.Size];
    Buffer.BlockCopy((Array) this.Data, (int) this.Offset, (Array) bytes, 0, (int) this.Size);
    return bytes;
  }

  public ByteBuffer2 ToBuffer()
  {
    ByteBuffer2 buffer = new ByteBuffer2();
    buffer.AddRange(this.ToBytes());
    return buffer;
  }

  public virtual string ToString(CultureInfo Locale)
  {
    return this.ToString();
  }
}
