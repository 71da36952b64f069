using System;

internal class NegateOperator:UnaryOperatorBase
{
  internal NegateOperator(byte[] a, ushort b) : base(a, b)
  {
  }

  internal NegateOperator() : base(0x13)
  {
    base.tagValue = 8;
  }

  internal override object Transform(object a)
  {
    return -Convert.ToDouble((a as BaseRecord) != null?((BaseRecord)a).GetValue():a);
  }

  public override string ToString()
  {
    return ResourceStrings.DecodeString("\u0ec8\u0ecd\u0ece\u0ecf\u0ec8\u0ecc\u0ec9\u0eca", 61403);
  }
} 
