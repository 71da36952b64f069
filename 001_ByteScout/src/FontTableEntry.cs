/*
 * Holds one table-directory record of an sfnt font: a four-character tag, a checksum, an offset
 * and a length, plus the Section handler that parses the table body. ReadFrom and WriteTo use the
 * same 16-byte layout, so an entry read from a font can be written back after its Checksum, Offset
 * and Length are updated.
 */
using System.IO;
using System.Text;

internal class FontTableEntry {
    string _tag;
    /// <summary>
    /// These fields are longs so that unsigned 32-bit values fit without sign loss; WriteTo casts
    /// them back to uint.
    /// </summary>
    long _checkSum;
    long _offset;
    long _tableLength;
    Section _tableInternals;

    public string Tag {
        get { return _tag; }
    }

    public Section Handler {
        get { return _tableInternals; }
        set { _tableInternals = value; }
    }

    public long Checksum {
        get { return _checkSum; }
        set { _checkSum = value; }
    }

    public long Offset {
        get { return _offset; }
        set { _offset = value; }
    }

    public long Length {
        get { return _tableLength; }
        set { _tableLength = value; }
    }

    public void ReadFrom(ByteScanner file) {
        string tag = string.Empty;

        // The tag is read one byte per character; for example, the bytes 0x67 0x6C 0x79 0x66 give
        // "glyf".
        tag += ((char)file.ReadByte()).ToString();
        tag += ((char)file.ReadByte()).ToString();
        tag += ((char)file.ReadByte()).ToString();
        tag += ((char)file.ReadByte()).ToString();

        _tag = tag;
        _checkSum = file.ReadUInt32();
        _offset = file.ReadUInt32();
        _tableLength = file.ReadUInt32();
    }

    public void WriteTo(Stream stream) {
        // The tag must be exactly four ASCII characters, or the record is no longer 16 bytes long.
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(_tag);
        stream.Write(bytes, 0, bytes.Length);
        stream.Write(ByteConverter.ToUInt32Bytes((uint)_checkSum), 0, 4);
        stream.Write(ByteConverter.ToUInt32Bytes((uint)_offset), 0, 4);
        stream.Write(ByteConverter.ToUInt32Bytes((uint)_tableLength), 0, 4);
    }

    public override string ToString() {
        return _tag;
    }
}
