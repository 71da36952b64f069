/*
 * Constant token with no value: GetValue returns null and its text form is empty.
 */
using System.Resources;

internal class EmptyRecord3 : ConstantToken
{
    internal EmptyRecord3(byte[] data, ushort offset) : base(data, offset) { }

    internal override object GetValue()
    {
        return null;
    }

    public override string ToString()
    {
        return "";
    }
}
