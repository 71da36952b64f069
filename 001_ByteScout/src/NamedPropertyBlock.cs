/*
 * Parses a chain-backed block holding a length-prefixed UTF-16 name followed by three WordPair
 * values 4 bytes apart. It can also build such a block from a fixed name and three uint values of
 * 1.
 */
using System;
using System.Text;

internal class NamedPropertyBlock : SectorChainStream {
    private string name;
    private WordPair firstEntry;
    private WordPair secondEntry;
    private WordPair thirdEntry;
    public NamedPropertyBlock(System.IO.Stream stream, ISectorChain chain, uint sectorSize, uint startSector)
        : base(stream, chain, sectorSize, startSector) {
        // The name's byte count comes first; a count larger than the remaining data throws
        // FormatException.
        uint num = BitConverter.ToUInt32(data, 0);
        if (num > (long)data.Length - 4) {
            throw new FormatException("Name length exceeds the block size.");
        }

        name = Encoding.Unicode.GetString(data, 4, (int)num);
        // Padding after the name is length % 4; a 6-byte name gets 2 bytes, so the first pair
        // starts at 4 + 6 + 2 = 12.
        int num2 = 4 + (int)num + (int)(num % 4);
        firstEntry = new WordPair(data, num2);
        secondEntry = new WordPair(data, num2 + 4);
        thirdEntry = new WordPair(data, num2 + 8);
    }

    public NamedPropertyBlock() {
        ByteBuffer2 buffer = new ByteBuffer2();
        string text = ResourceStrings.DecodeString("吸砺砼", 59378);
        int byteCount = Encoding.Unicode.GetByteCount(text);
        buffer.AddRange(BitConverter.GetBytes((uint)byteCount));
        buffer.AddRange(Encoding.Unicode.GetBytes(text));
        // Uses the same padding rule when writing. Only data is filled on this path; the parsed
        // fields are set by the reading constructor alone.
        byteCount %= 4;
        if (byteCount == 2) {
            buffer.AddRange(BitConverter.GetBytes((ushort)0));
        }

        buffer.AddRange(BitConverter.GetBytes(1u));
        buffer.AddRange(BitConverter.GetBytes(1u));
        buffer.AddRange(BitConverter.GetBytes(1u));
        data = buffer.ToArray();
    }

    public string Name {
        get {
            return name;
        }
    }

    public WordPair FirstEntry {
        get {
            return firstEntry;
        }
    }

    public WordPair SecondEntry {
        get {
            return secondEntry;
        }
    }

    public WordPair ThirdEntry {
        get {
            return thirdEntry;
        }
    }
}
