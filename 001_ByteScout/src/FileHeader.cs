/*
 * Keeps the 512-byte header as a raw byte array and exposes its fields at fixed offsets. One
 * constructor reads the header from a stream and checks its signature. The other writes defaults
 * for a new file; CompoundFile fills in the remaining fields as it writes sectors, then writes out
 * the array from GetHeaderBytes.
 */
using System;
using System.IO;

internal class FileHeader {
    private const ulong Signature = 16220472316735377360uL;
    private byte[] headerBytes = new byte[512];
    public FileHeader(Stream stream) {
        lock (stream) {
            // Always reads from offset 0, under a lock on the stream, and leaves the stream's
            // position moved.
            stream.Seek(0L, SeekOrigin.Begin);
            stream.Read(headerBytes, 0, 512);
        }

        // The 8 bytes at offset 0 must equal the signature constant, or a FormatException is
        // thrown.
        if (GetSignature() != 16220472316735377360uL) {
            throw new FormatException(ResourceStrings.DecodeString("小崢幥灦硨坪灬㭯ㅱ⁳᩵⵷ⅹ㹻㭽㉿㥁䙃楍橥畲瑥攠瑮牲⁹異汢捩瘠牥楳湯℠", 60883));
        }
    }

    public FileHeader() {
        BitConverter.GetBytes(16220472316735377360uL).CopyTo(headerBytes, 0);
        // Version 3, with shift 9 at offset 30 (512-byte sectors), shift 6 at offset 32 (64-byte
        // mini sectors) and a 4096-byte cutoff. Fields not set here, such as FAT sector count and
        // directory start, stay zero until a save sets them.
        MinorVersion = 62;
        MajorVersion = 3;
        BitConverter.GetBytes((ushort)65534).CopyTo(headerBytes, 28);
        BitConverter.GetBytes((ushort)9).CopyTo(headerBytes, 30);
        BitConverter.GetBytes((ushort)6).CopyTo(headerBytes, 32);
        BitConverter.GetBytes(4096u).CopyTo(headerBytes, 56);
        MiniFatStartSector = uint.MaxValue - 1;
        MiniFatSectorCount = 0u;
        DifatStartSector = uint.MaxValue - 1;
        DifatSectorCount = 0u;
        // 76 + 109 * 4 = 512, so the 109 DIFAT slots end exactly at the last header byte.
        for (int i = 0; i < 109; i++) {
            SetDifatEntry(i, uint.MaxValue);
        }
    }

    public ulong GetSignature() {
        return BitConverter.ToUInt64(headerBytes, 0);
    }

    public Guid ClassId {
        get {
            byte[] array = new byte[16];
            Buffer.BlockCopy(headerBytes, 8, array, 0, 16);

            return new Guid(array);
        }
    }

    public ushort MinorVersion {
        get {
            return BitConverter.ToUInt16(headerBytes, 24);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(headerBytes, 24);
        }
    }

    public ushort MajorVersion {
        get {
            return BitConverter.ToUInt16(headerBytes, 26);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(headerBytes, 26);
        }
    }

    public ushort ByteOrder {
        get {
            return BitConverter.ToUInt16(headerBytes, 28);
        }
    }

    public uint SectorSize {
        get {
            // Stored as a power-of-two shift; 9 gives 1 << 9 = 512.
            return (uint)(1 << BitConverter.ToUInt16(headerBytes, 30));
        }
    }

    public uint MiniSectorSize {
        get {
            return (uint)(1 << BitConverter.ToUInt16(headerBytes, 32));
        }
    }

    public uint FatSectorCount {
        get {
            return BitConverter.ToUInt32(headerBytes, 44);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(headerBytes, 44);
        }
    }

    public uint DirectoryStartSector {
        get {
            return BitConverter.ToUInt32(headerBytes, 48);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(headerBytes, 48);
        }
    }

    public uint MiniStreamCutoff {
        get {
            return BitConverter.ToUInt32(headerBytes, 56);
        }
    }

    public uint MiniFatStartSector {
        get {
            return BitConverter.ToUInt32(headerBytes, 60);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(headerBytes, 60);
        }
    }

    public uint MiniFatSectorCount {
        get {
            return BitConverter.ToUInt32(headerBytes, 64);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(headerBytes, 64);
        }
    }

    public uint DifatStartSector {
        get {
            return BitConverter.ToUInt32(headerBytes, 68);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(headerBytes, 68);
        }
    }

    public uint DifatSectorCount {
        get {
            return BitConverter.ToUInt32(headerBytes, 72);
        }
        set {
            BitConverter.GetBytes(value).CopyTo(headerBytes, 72);
        }
    }

    public uint GetDifatEntry(int index) {
        // Indexes above 108 run past the 512-byte array and throw.
        return BitConverter.ToUInt32(headerBytes, 76 + index * 4);
    }

    public void SetDifatEntry(int index, uint sector) {
        BitConverter.GetBytes(sector).CopyTo(headerBytes, 76 + index * 4);
    }

    public byte[] GetHeaderBytes() {
        // Returns the internal array itself, so later setter calls change bytes already handed
        // out.
        return headerBytes;
    }
}
