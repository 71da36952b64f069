/// <summary>
/// Unary operator that returns its operand unchanged. The parameterless form builds a one-byte
/// record with code 0x12 and tag 8.
/// </summary>
internal class IdentityOperator:UnaryOperatorBase
{
  internal IdentityOperator(byte[] a, ushort b) : base(a, b)
  {
  }

  internal IdentityOperator() : base(0x12)
  {
    base.tagValue = 8;
  }

  internal override object Transform(object a)
  {
    return a;
  }

  public override string ToString()
  {
    return ResourceStrings.DecodeString("\u0ec3\u0ecc\u0ecd\u0ecc\u0ec3\u0ecd\u0ec4\u0ecf", 60380);
  }
} 
