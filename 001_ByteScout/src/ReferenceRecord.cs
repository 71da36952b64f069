/*
 * Three-byte operand token holding only a 16-bit TargetIndex after its code; it has no value and
 * empty text.
 */
using System.Resources;

internal class ReferenceRecord : BaseRecord
{
    internal ReferenceRecord(byte[] data, ushort offset) : base(data, offset) { Size = 3; }

    public ushort TargetIndex { get { return (ushort)ReadUInt16(1); } }

    internal override object GetValue()
    {
        return null;
    }

    public override string ToString()
    {
        return string.Empty;
    }
}
