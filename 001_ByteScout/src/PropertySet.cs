/*
 * Parses chain-backed data made of a section size, a property count and that many
 * PropertyDictionary records laid end to end, or builds a set holding one default record.
 */
using System;
using System.IO;

internal class PropertySet : SectorChainStream {
    private PropertyDictionary[] properties;
    public PropertySet(Stream stream, ISectorChain chain, uint sectorSize, uint startSector)
        : base(stream, chain, sectorSize, startSector) {
        ParseProperties();
    }

    public PropertySet() {
        ByteBuffer2 buffer = new ByteBuffer2();
        // Writes 8 as section size and 1 as count, then the default record's bytes.
        buffer.AddRange(BitConverter.GetBytes(8u));
        buffer.AddRange(BitConverter.GetBytes(1u));
        buffer.AddRange(new PropertyDictionary().ToByteArray());
        data = buffer.ToArray();
    }

    private void ParseProperties() {
        uint count = PropertyCount;
        // Each record needs at least 8 bytes, which bounds the count before the array is
        // allocated.
        if (count > (uint)(data.Length - 8) / 8) {
            throw new FormatException("Property count exceeds the section size.");
        }

        properties = new PropertyDictionary[(int)count];
        int position = 8;
        for (int i = 0; i < properties.Length; i++) {
            properties[i] = new PropertyDictionary(data, position);
            // Each record's TotalSize moves position to the next record; a size past the end of
            // the data throws FormatException.
            uint size = properties[i].TotalSize;
            if (size > (long)data.Length - position) {
                throw new FormatException("Property size exceeds the section size.");
            }

            position += (int)size;
        }
    }

    public uint SectionSize {
        get {
            return BitConverter.ToUInt32(data, 0);
        }
    }

    public uint PropertyCount {
        get {
            return BitConverter.ToUInt32(data, 4);
        }
    }

    public PropertyDictionary[] Properties {
        get {
            return properties;
        }
    }
}
