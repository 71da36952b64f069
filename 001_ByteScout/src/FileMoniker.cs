/*
 * Parses and builds a record made of a 32-bit size, a UTF-16 path with a two-byte terminator, a
 * 16-byte GUID and two 32-bit values. The byte constructor reads the record in place, the string
 * constructor fills defaults, and Serialize writes the same layout back.
 */
using System;
using Bytescout.Spreadsheet;
internal class FileMoniker {
    internal uint RecordSize;
    internal string path;
    internal Guid pathGuid;
    internal uint Reserved;
    internal uint Marker;
    internal FileMoniker(byte[] data, int offset) {
        RecordSize = BitConverter.ToUInt32(data, offset);
        ByteBuffer2 buffer = new ByteBuffer2();
        int position = offset + 4;
        // The loop copies path bytes until it reaches a zero pair on a character boundary, which
        // the % 2 test enforces. The bound ends the scan inside the record when no terminator
        // exists.
        while (position < offset + RecordSize + 3 && ((position - offset) % 2 == 1 || data[position] != 0 || data[position + 1] != 0)) {
            buffer.Add(data[position]);
            position = position + 1;
        }
        path = System.Text.Encoding.Unicode.GetString(buffer.ToArray(), 0, buffer.Length);
        // 4 = Length
        // 16 = Guid
        // 4 = End-of-File Operator
        // 2 = Length of File-Pointer (always 2)
        if (RecordSize - buffer.Length == 26) {
            byte[] guidBytes = new byte[16];
            // RecordSize counts the bytes after the size field. For a 10-byte path it is 36, which
            // puts the GUID at offset+16, Reserved at offset+32 and Marker at offset+36.
            Array.Copy(data, ((int)(offset + RecordSize - 20)), guidBytes, 0, 16);
            pathGuid = new Guid(guidBytes);
            Reserved = BitConverter.ToUInt32(data, ((int)(offset + RecordSize - 4)));
            Marker = BitConverter.ToUInt32(data, ((int)(offset + RecordSize)));
        }
    }
    internal FileMoniker(string filePath) {
        path = filePath;
        pathGuid = new Guid(ResourceStrings.DecodeString("", 60448));
        Reserved = 0;
        Marker = 43941;
    }
    internal byte[] Serialize() {
        ByteBuffer2 buffer = new ByteBuffer2();
        buffer.AddRange(System.Text.Encoding.Unicode.GetBytes(path));
        buffer.AddRange(BitConverter.GetBytes((ushort)0));
        buffer.AddRange(pathGuid.ToByteArray());
        buffer.AddRange(BitConverter.GetBytes(Reserved));
        buffer.AddRange(BitConverter.GetBytes(Marker));
        // path.Length * 2 is the UTF-16 byte count, so the size excludes its own four bytes, as
        // the byte constructor expects.
        int size = path.Length * 2 + 26;
        // 4 = Size
        // 16 = Guid
        // 4 = AnsiFileName+2 (always 0)
        // 2 = Length of File-Pointer (always 2)
        buffer.InsertRange(0, BitConverter.GetBytes(((uint)size)));
        return buffer.ToArray();
    }
}
