/*
 * Abstract token base that adds an integer tagValue and passes both constructors through.
 */
using System.Resources;

internal abstract class SizedRecord : Token3
{
    internal int tagValue;

    internal SizedRecord(byte[] data, ushort offset) : base(data, offset) { }
    internal SizedRecord(byte code) : base(code) { }
}
