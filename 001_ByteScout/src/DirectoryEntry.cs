/*
 * Reads and writes one 128-byte directory record in place, inside a byte array at a given offset,
 * with each field at a fixed offset. Entries built over a caller's array share it, so setters
 * change that array directly; the parameterless constructor owns a fresh zeroed buffer. Linked
 * sibling and child objects, and any attached stream data, are kept in fields beside the raw
 * bytes.
 */
using Bytescout.Spreadsheet;
using System;
using System.Text;

internal class DirectoryEntry {
    private byte[] buffer;
    private int offset;
    private DirectoryEntry leftSibling;
    private DirectoryEntry rightSibling;
    private DirectoryEntry child;
    internal SectorChainStream streamData;
    internal int sectorIndex;
    public const int EntrySize = 128;
    public DirectoryEntry(byte[] buffer, int offset) {
        // Throws when fewer than 128 bytes remain after offset, so every later field read stays in
        // range.
        if (buffer.Length - offset < 128) {
            throw new XLSInvalidDataException(ResourceStrings.DecodeString("", 57710));
        }

        this.buffer = buffer;
        this.offset = offset;
    }

    public DirectoryEntry() {
        buffer = new byte[128];
        offset = 0;
        // uint.MaxValue stands for no child, no siblings and no start sector; all other fields
        // stay zero.
        ChildId = uint.MaxValue;
        LeftSiblingId = uint.MaxValue;
        RightSiblingId = uint.MaxValue;
        StartSector = uint.MaxValue;
    }

    public string Name {
        get {
            // Reads NameLength bytes of UTF-16, at most 64 (32 characters), and strips trailing
            // NULs, which removes the terminator that the stored length counts.
            return Encoding.Unicode.GetString(buffer, offset, Math.Min((int)NameLength, 64)).TrimEnd('\0');
        }
        set {
            byte[] bytes = Encoding.Unicode.GetBytes(value);
            bytes.CopyTo(buffer, offset);
            // Zero-fills the rest of the 64-byte name area, so a shorter name fully replaces a
            // longer one.
            for (int i = value.Length * 2; i < 64; i++) {
                buffer[offset + i] = 0;
            }

            // The stored length counts a 2-byte terminator; "Root" (4 characters) stores 10.
            BitConverter.GetBytes((ushort)(value.Length * 2 + 2)).CopyTo(buffer, offset + 64);
        }
    }

    public ushort NameLength {
        get {
            return BitConverter.ToUInt16(buffer, offset + 64);
        }
    }

    public DirectoryEntryType ObjectType {
        get {
            return (DirectoryEntryType)Buffer.GetByte(buffer, offset + 66);
        }
        set {
            buffer[offset + 66] = (byte)value;
        }
    }

    public ColorKind ColorFlag {
        get {
            return (ColorKind)Buffer.GetByte(buffer, offset + 67);
        }
        set {
            buffer[offset + 67] = (byte)value;
        }
    }

    public uint LeftSiblingId {
        get {
            return BitConverter.ToUInt32(buffer, offset + 68);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(buffer, offset + 68);
        }
    }

    public DirectoryEntry LeftSibling {
        get {
            return leftSibling;
        }
        set {
            // Only the first non-null value is kept; later assignments are ignored, so a link set
            // while building the tree cannot be replaced. The same holds for RightSibling and
            // Child.
            if (leftSibling == null) {
                leftSibling = value;
            }
        }
    }

    public uint RightSiblingId {
        get {
            return BitConverter.ToUInt32(buffer, offset + 72);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(buffer, offset + 72);
        }
    }

    public DirectoryEntry RightSibling {
        get {
            return rightSibling;
        }
        set {
            if (rightSibling == null) {
                rightSibling = value;
            }
        }
    }

    public uint ChildId {
        get {
            return BitConverter.ToUInt32(buffer, offset + 76);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(buffer, offset + 76);
        }
    }

    public DirectoryEntry Child {
        get {
            return child;
        }
        set {
            if (child == null) {
                child = value;
            }
        }
    }

    public Guid EntryClassId {
        get {
            byte[] array = new byte[16];
            Buffer.BlockCopy(buffer, offset + 80, array, 0, 16);
            return new Guid(array);
        }
    }

    public uint StateBits {
        get {
            return BitConverter.ToUInt32(buffer, offset + 96);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(buffer, offset + 96);
        }
    }

    public DateTime CreationTime {
        get {
            // Stored as a 64-bit FILETIME and converted to local time; a negative stored value
            // makes DateTime.FromFileTime throw.
            return DateTime.FromFileTime(BitConverter.ToInt64(buffer, offset + 100));
        }
        set {
            BitConverter.GetBytes(value.ToFileTime()).CopyTo(buffer, offset + 100);
        }
    }

    public DateTime ModifiedTime {
        get {
            return DateTime.FromFileTime(BitConverter.ToInt64(buffer, offset + 108));
        }
        set {
            BitConverter.GetBytes(value.ToFileTime()).CopyTo(buffer, offset + 108);
        }
    }

    public uint StartSector {
        get {
            return BitConverter.ToUInt32(buffer, offset + 116);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(buffer, offset + 116);
        }
    }

    public uint StreamSize {
        get {
            return BitConverter.ToUInt32(buffer, offset + 120);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(buffer, offset + 120);
        }
    }

    public uint ReservedValue {
        get {
            return BitConverter.ToUInt32(buffer, offset + 124);
        }
    }

    public byte[] ToBytes() {
        byte[] array = new byte[128];
        // Returns a copy, so changes to the result leave the entry unchanged.
        Buffer.BlockCopy(buffer, offset, array, 0, 128);
        return array;
    }

    public void WriteStreamData(byte[] bytes) {
        // Creates the chain object on first use, then replaces its contents with the given bytes.
        if (streamData == null) {
            streamData = new SectorChainStream();
        }

        streamData.SetData(bytes);
    }
}
