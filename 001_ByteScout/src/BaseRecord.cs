/*
 * Abstract base for operand tokens: both constructors mark the token with operand priority, and
 * each subclass supplies its own GetValue.
 */
using System.Resources;

internal abstract class BaseRecord : Token3
{
    internal abstract object GetValue();

    internal BaseRecord(byte[] data, ushort offset) : base(data, offset) { Extension = Priority.Operand; }
    internal BaseRecord(byte code) : base(code) { Extension = Priority.Operand; }
}
