/// <summary>
/// Base for one-operand formula operators. Subclasses supply Transform, both constructors set
/// Extension to zero, and the byte constructor stores that byte as Data.
/// </summary>
internal abstract class UnaryOperatorBase:SizedRecord
{
  internal abstract object Transform(object p0);
  internal UnaryOperatorBase(byte[] a, ushort b) : base(a, b)
  {
    Extension = 0;
  }

  internal UnaryOperatorBase(byte a) : base(a)
  {
    base.Data = new byte[]{a};
    Extension = 0;
  }
} 
