/*
 * Unary operator that divides its operand by 100 after unwrapping BaseRecord operands through
 * GetValue, so 50 becomes 0.5.
 */
using System;
using System.Resources;

internal class PercentRecord3 : UnaryOperatorBase
{
    internal PercentRecord3(byte[] data, ushort offset) : base(data, offset) { }
    internal PercentRecord3() : base(0x14) { tagValue = 7; }
    internal override object Transform(object operand)
    {
        if (operand is BaseRecord)
        {
            return Convert.ToDouble(((BaseRecord)operand).GetValue()) / 100;
        }
        return Convert.ToDouble(operand) / 100;
    }

    public override string ToString()
    {
        return ResourceStrings.DecodeString("iYLqn", 60300);
    }
}
