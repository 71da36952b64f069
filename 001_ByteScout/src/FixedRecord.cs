/*
 * Abstract base for control-priority tokens; the code-only constructor stores a one-byte Data
 * array holding that code.
 */
using System.Resources;

internal abstract class FixedRecord : Token3
{
    internal FixedRecord(byte[] data, ushort offset) : base(data, offset) { Extension = Priority.Control; }
    internal FixedRecord(byte code) : base(code) { Data = new byte[] { code }; Extension = Priority.Control; }
}
