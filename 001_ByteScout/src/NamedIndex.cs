/*
 * Pairs an unsigned 16-bit index with a name in one value type.
 */
using System;

internal struct NamedIndex
{
    public ushort Index;
    public string Name;

    public NamedIndex(ushort index, string name)
    {
        Index = index;
        Name = name;
    }
}
