/*
 * Five-byte operand token with code 0x2A that is either parsed or built zero-filled; GetValue
 * always returns the FormulaError 0x17.
 */
using System.Resources;

internal class MarkerRecord4 : BaseRecord
{
    internal MarkerRecord4(byte[] data, ushort offset) : base(data, offset) { Size = 5; }
    internal MarkerRecord4() : base(0x2A)
    {
        Size = 5;
        Data = new byte[5];
        Data[0] = 0x2a;
    }

    internal override object GetValue()
    {
        return (FormulaError)0x17;
    }

    public override string ToString()
    {
        return ResourceStrings.DecodeString("", 62876);
    }
}
