/*
 * Reads and writes a 16-byte class id followed by a file or item moniker record. The inner type is
 * chosen by comparing the id with static GUIDs built from resource strings. Parsing also sets
 * length, the bytes consumed, which the caller uses to step past the record. FromFile and FromItem
 * build instances from a CellReference for Serialize.
 */
using System;
using Bytescout.Spreadsheet;
internal class Moniker {
    private Guid classId;
    internal uint length;
    internal FileMoniker fileMoniker;
    internal ItemMoniker itemMoniker;
    private static Guid FileMonikerGuid = new Guid(ResourceStrings.DecodeString("", 60453));
    private static Guid ItemMonikerGuid = new Guid(ResourceStrings.DecodeString("", 62849));
    private static Guid UnsupportedGuid1 = new Guid(ResourceStrings.DecodeString("", 63286));
    private static Guid UnsupportedGuid2 = new Guid(ResourceStrings.DecodeString("", 59969));
    private static Guid UnsupportedGuid3 = new Guid(ResourceStrings.DecodeString("", 60431));
    /// <summary>
    /// Only FromFile and FromItem use this constructor, setting classId and one inner moniker
    /// through initializers.
    /// </summary>
    private Moniker() {
    }
    internal Moniker(byte[] data, int offset) {
        byte[] guidBytes = new byte[16];
        Array.Copy(data, offset, guidBytes, 0, 16);
        classId = new Guid(guidBytes);
        if (classId.Equals(FileMonikerGuid)) {
            fileMoniker = new FileMoniker(data, offset + 16);
            // The length is the 16 class-id bytes, the four-byte size field and the RecordSize
            // bytes after it, so a 10-byte path gives 16 + 4 + 36 = 56.
            length = fileMoniker.RecordSize + 4 + 16;
        } else {
            if (classId.Equals(ItemMonikerGuid)) {
                itemMoniker = new ItemMoniker(data, offset + 16);
                length = itemMoniker.PayloadOffset + 16;
            } else {
                // These three class ids are recognised and rejected with an exception.
                if (classId.Equals(UnsupportedGuid1)) {
                    throw new SpreadsheetException(StringTable.Text12);
                } else {
                    if (classId.Equals(UnsupportedGuid2)) {
                        throw new SpreadsheetException(StringTable.Text12);
                    } else {
                        if (classId.Equals(UnsupportedGuid3)) {
                            throw new SpreadsheetException(StringTable.Text12);
                        }
                    }
                }
            }
        }
    }
    public static Moniker FromFile(CellReference reference) {
        // length is not set here and stays 0, because it is computed only when parsing.
        return new Moniker() { classId = new Guid(ResourceStrings.DecodeString("", 58406)), fileMoniker = new FileMoniker(reference.SheetName) };
    }
    public static Moniker FromItem(CellReference reference) {
        return new Moniker() { classId = new Guid(ResourceStrings.DecodeString("", 59907)), itemMoniker = new ItemMoniker(reference.SheetName) };
    }
    internal byte[] Serialize() {
        ByteBuffer2 buffer = new ByteBuffer2();
        // header and buffer are the same object, so the class id and the inner bytes land in one
        // array in that order.
        ByteBuffer2 header = buffer;
        byte[] guidBytes = classId.ToByteArray();
        if (classId.Equals(FileMonikerGuid)) {
            header.AddRange(guidBytes);
            buffer.AddRange(fileMoniker.Serialize());
        } else {
            if (classId.Equals(ItemMonikerGuid)) {
                header.AddRange(guidBytes);
                buffer.AddRange(itemMoniker.ToBytes());
            } else {
                // A class id that matches neither static GUID throws instead of being written.
                throw new SpreadsheetException(StringTable.Text12);
            }
        }
        return buffer.ToArray();
    }
}
