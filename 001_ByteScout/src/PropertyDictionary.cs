/*
 * Parses or builds one property record: total size, name count, that many flagged, length-prefixed
 * UTF-16 names, then one length-prefixed UTF-16 value. The reading constructor parses once,
 * straight from the caller's array at the given offset. ToByteArray copies TotalSize bytes back
 * out.
 */
using System;
using System.Text;

internal class PropertyDictionary {
    private byte[] data;
    private int offset;
    private string[] names;
    private string valueText;
    public PropertyDictionary(byte[] data, int offset) {
        this.data = data;
        this.offset = offset;
        ParseEntries();
    }

    public PropertyDictionary() {
        ByteBuffer2 buffer = new ByteBuffer2();
        buffer.AddRange(BitConverter.GetBytes(1u));
        buffer.AddRange(BitConverter.GetBytes(0u));
        string text = ResourceStrings.DecodeString("ꬣ蜥絧", 63367);
        string[] array = new string[2] { text, ResourceStrings.DecodeString("醒䅪呬吮䐰婲", 63682) };
        foreach (string text2 in array) {
            int byteCount = Encoding.Unicode.GetByteCount(text2);
            buffer.AddRange(BitConverter.GetBytes((uint)byteCount));
            buffer.AddRange(Encoding.Unicode.GetBytes(text2));
            byteCount %= 4;
            if (byteCount == 2) {
                buffer.AddRange(BitConverter.GetBytes((ushort)0));
            }
        }

        // The total size goes in front last and counts its own 4 bytes. Read back by ParseEntries,
        // the result is a count of 1, one name with flag 0, then the second string as the value.
        buffer.InsertRange(0, BitConverter.GetBytes((uint)(buffer.Length + 4)));
        data = buffer.ToArray();
        offset = 0;
    }

    private void ParseEntries() {
        uint count = NameCount;
        // Each name entry takes at least 8 bytes, which caps the count; Math.Max keeps a short
        // array from giving a negative limit.
        if (count > (uint)Math.Max(data.Length - offset - 8, 0) / 8) {
            throw new FormatException("Name count exceeds the property size.");
        }

        names = new string[(int)count];
        int position = offset + 8;
        int index = 0;
        while (index < names.Length) {
            uint flag = BitConverter.ToUInt32(data, position);
            // The flag only chooses which fixed prefix goes before the name.
            string text = (flag != 0) ? ResourceStrings.DecodeString("፵ㄷ㌹㄁ル", 60953) : ResourceStrings.DecodeString("㴵㼷", 61105);
            uint length = BitConverter.ToUInt32(data, position + 4);
            if (length > (long)data.Length - position - 8) {
                throw new FormatException("Name length exceeds the property size.");
            }

            names[index] = text + Encoding.Unicode.GetString(data, position + 8, (int)length);
            // Padding is length % 4; a 6-byte name adds 2, so the next entry starts 16 bytes
            // later.
            position += 8 + (int)length + (int)(length % 4);
            index++;
        }

        uint valueLength = BitConverter.ToUInt32(data, position);
        if (valueLength > (long)data.Length - position - 4) {
            throw new FormatException("Value length exceeds the property size.");
        }

        valueText = Encoding.Unicode.GetString(data, position + 4, (int)valueLength);
    }

    public uint TotalSize {
        get {
            return BitConverter.ToUInt32(data, offset);
        }
    }

    public uint NameCount {
        get {
            return BitConverter.ToUInt32(data, offset + 4);
        }
    }

    public string[] Names {
        get {
            return names;
        }
    }

    public string Value {
        get {
            return valueText;
        }
    }

    public byte[] ToByteArray() {
        byte[] array = new byte[(int)TotalSize];
        Array.Copy(data, offset, array, 0, (int)TotalSize);
        return array;
    }
}
