/*
 * Reads and writes a record with an 8-byte header whose 16-bit flags word decides which optional
 * strings, moniker, class id and padding follow, in a fixed order. The byte constructor walks
 * those fields from an offset into a possibly larger array and stores the bytes consumed in Size.
 * The CellReference constructor picks the flags from the reference's text and serializes into its
 * own array. Either way, Data, Offset and Size describe the record that CopyBytes slices out.
 */
using System;
using Bytescout.Spreadsheet;
internal class LinkObject {
    /// <summary>
    /// Data may hold more than this record, and Offset and Size mark where the record sits.
    /// </summary>
    protected byte[] Data;
    protected int Offset;
    protected int Size;
    private ushort flags;
    private string shortPath;
    private string displayName;
    private string targetUrl;
    private Moniker moniker;
    private string description;
    private Guid classId;
    internal LinkObject(byte[] data, int offset) {
        Data = data;
        Offset = offset;
        // The first 32-bit value must be 2, and anything else is rejected before the flags are
        // read.
        if (BitConverter.ToUInt32(Data, Offset) != 2) {
            throw new SpreadsheetException(ResourceStrings.DecodeString("", 59695));
        }
        flags = BitConverter.ToUInt16(Data, Offset + 4);
        // Parsing starts at 8, past the leading value, the flags and a 16-bit word after them. The
        // fields must be read in this order because each read advances position for the next.
        int position = 8;
        if (HasShortPathText) {
            shortPath = ReadString(ref position);
        }
        if (HasDisplayName) {
            displayName = ReadString(ref position);
        }
        // With the URL bit set, the target is a plain string. Without it, a Moniker is parsed and
        // its length moves position past it.
        if (HasMoniker & IsUrl) {
            targetUrl = ReadString(ref position);
        }
        if (HasMoniker & !IsUrl) {
            moniker = new Moniker(Data, Offset + position);
            position = position + (int)moniker.length;
        }
        if (HasDescription) {
            description = ReadString(ref position);
        }
        if (HasClassId) {
            byte[] guidBytes = new byte[16];
            Array.Copy(data, Offset + position, guidBytes, 0, 16);
            classId = new Guid(guidBytes);
            position = position + 16;
        }
        if (HasPadding) {
            position = position + 16;
        }
        // Size is measured from Offset and includes the 16 skipped padding bytes.
        Size = position;
    }
    /// <summary>
    /// SheetName chooses the link kind by which known prefix it starts with, Tag becomes the short
    /// path text and Suffix becomes the description. A null or empty value leaves its flags clear.
    /// </summary>
    internal LinkObject(CellReference reference) {
        ByteBuffer2 buffer = new ByteBuffer2();
        if (reference.SheetName != null) {
            if (reference.SheetName != string.Empty) {
                if (reference.SheetName.IndexOf(ResourceStrings.DecodeString("", 61583)) == 0) {
                    HasMoniker = true;
                    IsUrl = false;
                    IsAbsolute = true;
                    moniker = Moniker.FromFile(reference);
                } else {
                    if (reference.SheetName.IndexOf(ResourceStrings.DecodeString("", 57890)) == 0 || reference.SheetName.IndexOf(ResourceStrings.DecodeString("", 60507)) == 0) {
                        HasMoniker = true;
                        IsUrl = false;
                        IsAbsolute = true;
                        moniker = Moniker.FromFile(reference);
                    } else {
                        if (reference.SheetName.IndexOf(ResourceStrings.DecodeString("", 60999)) == 0) {
                            HasMoniker = true;
                            IsUrl = false;
                            moniker = Moniker.FromItem(reference);
                        } else {
                            if (reference.SheetName.IndexOf(ResourceStrings.DecodeString("", 57880)) == 0) {
                                HasMoniker = true;
                                IsUrl = true;
                                targetUrl = reference.SheetName;
                            } else {
                                // With no known prefix, a name that equals its own FileInfo full
                                // path is marked absolute and stored as an item moniker. Any other
                                // name becomes a file moniker.
                                HasMoniker = true;
                                IsUrl = false;
                                if (new System.IO.FileInfo(reference.SheetName).FullName == reference.SheetName) {
                                    IsAbsolute = true;
                                    moniker = Moniker.FromItem(reference);
                                } else {
                                    moniker = Moniker.FromFile(reference);
                                }
                            }
                        }
                    }
                }
            }
        }
        if (reference.Tag != null) {
            if (reference.Tag != string.Empty) {
                // Both short-path bits are set, but parsing reads the text only because of
                // HasShortPathText.
                HasShortPath = true;
                HasShortPathText = true;
                shortPath = reference.Tag;
                buffer.AddRange(EncodeString(reference.Tag));
            }
        }
        // Bytes are appended in the order the parser reads them: short path text, then the URL or
        // moniker, then the description.
        if (HasMoniker) {
            if (IsUrl) {
                buffer.AddRange(EncodeString(targetUrl));
            } else {
                buffer.AddRange(moniker.Serialize());
            }
        }
        if (reference.Suffix != null) {
            if (reference.Suffix != string.Empty) {
                HasDescription = true;
                description = reference.Suffix;
                buffer.AddRange(EncodeString(reference.Suffix));
            }
        }
        // Each InsertRange goes to index 0, so these calls run in reverse and the header ends up
        // as 2, then the flags, then a 16-bit zero. The flags are written only here, after every
        // setter above has run.
        buffer.InsertRange(0, BitConverter.GetBytes((ushort)0));
        buffer.InsertRange(0, BitConverter.GetBytes(flags));
        buffer.InsertRange(0, BitConverter.GetBytes(2));
        Data = buffer.ToArray();
        Offset = 0;
        Size = Data.Length;
    }
    /// <summary>
    /// Writes a 32-bit count of characters plus one, the UTF-16 text and a two-byte terminator. For
    /// example, "ab" becomes 3, four text bytes and two zero bytes, 10 bytes in all.
    /// </summary>
    private byte[] EncodeString(string text) {
        ByteBuffer2 buffer = new ByteBuffer2();
        buffer.AddRange(BitConverter.GetBytes(((uint)(text.Length + 1))));
        buffer.AddRange(System.Text.Encoding.Unicode.GetBytes(text));
        buffer.AddRange(BitConverter.GetBytes((ushort)0));
        return buffer.ToArray();
    }
    /// <summary>
    /// Reads only the low 16 bits of the count and decodes count*2-2 bytes, which drops the
    /// terminator. It then advances past the prefix, text and terminator, so the 10-byte "ab" entry
    /// moves position by 10.
    /// </summary>
    private string ReadString(ref int position) {
        int charCount = BitConverter.ToUInt16(Data, Offset + position);
        string text = System.Text.Encoding.Unicode.GetString(Data, Offset + position + 4, charCount * 2 - 2);
        position = position + (charCount * 2 + 4);
        return text;
    }
    /// <summary>
    /// Returns a new array with exactly Size bytes from Offset, detached from Data.
    /// </summary>
    internal byte[] CopyBytes() {
        byte[] result = new byte[Size];
        Buffer.BlockCopy(Data, Offset, result, 0, Size);
        return result;
    }
    /// <summary>
    /// Each flag property reads or changes one bit of flags and leaves the other bits as they are.
    /// In declaration order the bits are 1, 2, 4, 8, 16, 32, 64, 128, 256 and 512.
    /// </summary>
    public bool HasMoniker {
        get {
            return (flags & 1) == 1;
        }
        set {
            if (value) {
                flags = (ushort)(flags | 1);
            } else {
                flags = (ushort)(flags & ~ 1);
            }
        }
    }
    public bool IsAbsolute {
        get {
            return (flags & 2) == 2;
        }
        set {
            if (value) {
                flags = (ushort)(flags | 2);
            } else {
                flags = (ushort)(flags & ~2);
            }
        }
    }
    public bool HasShortPath {
        get {
            return (flags & 4) == 4;
        }
        set {
            if (value) {
                flags = (ushort)(flags | 4);
            } else {
                flags = (ushort)(flags & ~4);
            }
        }
    }
    public bool HasDescription {
        get {
            return (flags & 8) == 8;
        }
        set {
            if (value) {
                flags = (ushort)(flags | 8);
            } else {
                flags = (ushort)(flags & ~8);
            }
        }
    }
    public bool HasShortPathText {
        get {
            return (flags & 16) == 16;
        }
        set {
            if (value) {
                flags = (ushort)(flags | 16);
            } else {
                flags = (ushort)(flags & ~16);
            }
        }
    }
    public bool HasClassId {
        get {
            return (flags & 32) == 32;
        }
        set {
            if (value) {
                flags = (ushort)(flags | 32);
            } else {
                flags = (ushort)(flags & ~32);
            }
        }
    }
    public bool HasPadding {
        get {
            return (flags & 64) == 64;
        }
        set {
            if (value) {
                flags = (ushort)(flags | 64);
            } else {
                flags = (ushort)(flags & ~64);
            }
        }
    }
    public bool HasDisplayName {
        get {
            return (flags & 128) == 128;
        }
        set {
            if (value) {
                flags = (ushort)(flags | 128);
            } else {
                flags = (ushort)(flags & ~128);
            }
        }
    }
    public bool IsUrl {
        get {
            return (flags & 256) == 256;
        }
        set {
            if (value) {
                flags = (ushort)(flags | 256);
            } else {
                flags = (ushort)(flags & ~256);
            }
        }
    }
    public bool IsReserved {
        get {
            return (flags & 512) == 512;
        }
        set {
            if (value) {
                flags = (ushort)(flags | 512);
            } else {
                flags = (ushort)(flags & ~512);
            }
        }
    }
    /// <summary>
    /// These getters return null for any field that was neither parsed nor set by a constructor.
    /// </summary>
    public string ShortPath {
        get {
            return shortPath;
        }
    }
    public string Description {
        get {
            return description;
        }
    }
    public string DisplayName {
        get {
            return displayName;
        }
    }
    public string TargetUrl {
        get {
            return targetUrl;
        }
    }
    public Moniker Moniker {
        get {
            return moniker;
        }
    }
}
