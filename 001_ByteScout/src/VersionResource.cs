/*
 * Decodes one property section into a VersionInfo and encodes one back. Parse finds the section at
 * byte 48 or 68, depending on TransactionSignature, reads its table of id and offset pairs, and
 * reads each known id's value at the section start plus its offset. Serialize writes a fixed
 * 48-byte header and then one section: a size, a count, the id/offset table and the value bytes.
 * The value offsets depend on a table length worked out in advance. Single values go through the
 * inherited ReadTypedString and Write...Property helpers; the vector formats are handled here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

class VersionResource : PropertyCodec
{
    public VersionResource(Stream stream, ISectorChain chain, uint sector, uint size) : base(stream, chain, sector, size) { }
    public VersionResource(byte[] bytes) : base(bytes) { }
    /// <summary>
    /// Builds the bytes through Serialize, which also sets info.CodePage to 1252 when it is 0.
    /// </summary>
    public VersionResource(VersionInfo info) : base(Serialize(info)) { }

    public VersionInfo Parse()
    {
        VersionInfo info = new VersionInfo();
        // Only a TransactionSignature of 1 selects 48, the header length Serialize writes; any
        // other value selects 68.
        int sectionOffset = TransactionSignature == 1 ? 48 : 68;
        // The section begins with its byte size, so the count sits 4 bytes in and the id/offset
        // pairs start at 8, taking 8 bytes each.
        uint count = BitConverter.ToUInt32(data, sectionOffset + 4);
        // Strings decode with 1252 unless id 1 comes earlier in the table; Serialize writes id 1
        // first, so its own strings use the stored page.
        ushort codePage = 1252;
        uint id, valueOffset;
        for (int i = 0; i < count; i++)
        {
            id = BitConverter.ToUInt32(data, i * 8 + sectionOffset + 8);
            valueOffset = BitConverter.ToUInt32(data, i * 8 + sectionOffset + 12);
            // Offsets are relative to the section start, and scalars sit 4 bytes past their
            // offset, after the type tag. Ids not listed here, such as 18, 20, 21, 24 and 25, are
            // skipped.
            switch (id)
            {
                case 1u:
                    codePage = BitConverter.ToUInt16(data, (int)(valueOffset + sectionOffset + 4));
                    break;
                case 2u:
                    info.CompanyName = ReadTypedString((int)(valueOffset + sectionOffset), codePage);
                    break;
                case 3u:
                    info.FileDescription = ReadTypedString((int)(valueOffset + sectionOffset), codePage);
                    break;
                case 4u:
                    info.FileMajorPart = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4));
                    break;
                case 5u:
                    info.FileMinorPart = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4));
                    break;
                case 6u:
                    info.FileBuildPart = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4));
                    break;
                case 7u:
                    info.FileRevisionPart = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4));
                    break;
                case 8u:
                    info.ProductMajorPart = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4));
                    break;
                case 9u:
                    info.ProductMinorPart = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4));
                    break;
                case 10u:
                    info.ProductBuildPart = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4));
                    break;
                case 11u:
                    info.IsDebug = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4)) != 0;
                    break;
                case 12u:
                    info.ResourceItems = ReadTaggedEntries((int)(valueOffset + sectionOffset), codePage);
                    break;
                case 13u:
                    info.StringValues = ReadStringVector((int)(valueOffset + sectionOffset), codePage);
                    break;
                case 14u:
                    info.LegalCopyright = ReadTypedString((int)(valueOffset + sectionOffset), codePage);
                    break;
                case 15u:
                    info.LegalTrademarks = ReadTypedString((int)(valueOffset + sectionOffset), codePage);
                    break;
                case 16u:
                    info.IsSpecialBuild = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4)) != 0;
                    break;
                case 17u:
                    info.ProductRevisionPart = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4));
                    break;
                case 19u:
                    info.IsPrivateBuild = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4)) != 0;
                    break;
                case 22u:
                    info.IsInfoInferred = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4)) != 0;
                    break;
                case 23u:
                    info.FileType = BitConverter.ToInt32(data, (int)(valueOffset + sectionOffset + 4));
                    break;
                case 26u:
                    info.InternalName = ReadTypedString((int)(valueOffset + sectionOffset), codePage);
                    break;
                case 27u:
                    info.ProductName = ReadTypedString((int)(valueOffset + sectionOffset), codePage);
                    break;
                case 28u:
                    info.ProductVersion = ReadTypedString((int)(valueOffset + sectionOffset), codePage);
                    break;
                case 29u:
                    info.PrivateBuildText = ReadTypedString((int)(valueOffset + sectionOffset), codePage);
                    break;
            }
        }
        info.CodePage = (short)codePage;
        return info;
    }

    private TaggedEntry[] ReadTaggedEntries(int position, ushort codePage)
    {
        // A value begins with a 2-byte type tag and 2 padding bytes; only tag 4108 is decoded, and
        // any other tag yields null.
        short type = BitConverter.ToInt16(data, position);
        position += 4;
        if (type != 4108)
            return null;

        // The stored element count counts labels and counts separately, two per entry, so it is
        // halved; WriteTaggedEntries writes entries.Length * 2.
        uint count = BitConverter.ToUInt32(data, position) / 2;
        position += 4;
        // Rejects counts that could not fit in the remaining data at 12 bytes per entry, before
        // the array is allocated.
        if (count > (uint)(data.Length - position) / 12u)
            throw new InvalidDataException("Entry count exceeds the property data.");
        TaggedEntry[] entries = new TaggedEntry[count];
        for (int i = 0; i < count; i++)
        {
            entries[i] = new TaggedEntry();
            short valueType = BitConverter.ToInt16(data, position);
            position += 4;
            uint length = BitConverter.ToUInt32(data, position);
            position += 4;
            // Tag 30 labels are code-page strings whose length is in bytes and includes the
            // terminator; the extra 4 skips the type tag in front of the count.
            if (valueType == 30)
            {
                entries[i].Label = ReadCodePageString(position, length, codePage);
                position += (int)length + 4;
            }
            else if (valueType == 31)
            {
                entries[i].Label = ReadUnicodeString(position, length);
                // Tag 31 labels are UTF-16, two bytes per character, padded to a 4-byte boundary.
                // A length of 3 is 6 bytes plus 2 of padding, and with the 4-byte tag the position
                // moves 12.
                uint padding = length * 2 % 4 == 0 ? 0 : 4 - length * 2 % 4;
                position += (int)length * 2 + (int)padding + 4;
            }
            // Each entry ends with a 32-bit count read right after its tag.
            entries[i].Count = BitConverter.ToInt32(data, position);
            position += 4;
        }
        return entries;
    }

    private string[] ReadStringVector(int position, ushort codePage)
    {
        short type = BitConverter.ToInt16(data, position);
        position += 4;
        uint count = BitConverter.ToUInt32(data, position);
        position += 4;
        // Tag 4126 holds code-page strings and tag 4127 UTF-16 strings; any other tag returns null
        // once the count has been read.
        if (type != 4126 && type != 4127)
            return null;
        // Each string needs at least its 4-byte length field, so larger counts are rejected before
        // allocation.
        if (count > (uint)(data.Length - position) / 4u)
            throw new InvalidDataException("String count exceeds the property data.");
        string[] values = new string[count];
        if (type == 4126)
        {
            for (int i = 0; i < count; i++)
            {
                uint length = BitConverter.ToUInt32(data, position);
                position += 4;
                values[i] = ReadCodePageString(position, length, codePage);
                // Code-page strings are packed with no padding, matching what WriteStringVector
                // emits.
                position += (int)length;
            }
            return values;
        }
        if (type == 4127)
        {
            for (int i = 0; i < count; i++)
            {
                uint length = BitConverter.ToUInt32(data, position);
                position += 4;
                values[i] = ReadUnicodeString(position, length);
                // Advances past the string rounded up to a multiple of 4 bytes; a length of 6
                // moves 8.
                uint padding = length % 4 == 0 ? 0 : 4 - length % 4;
                position += (int)(length + padding);
            }
            return values;
        }
        return null;
    }

    public static byte[] Serialize(VersionInfo info)
    {
        ByteBuffer2 buffer = new ByteBuffer2();
        #region Header
        // Fixed header: two 16-bit fields, a 32-bit field, 16 zero bytes, the value 1, 16 fixed
        // bytes and then the offset 48. That offset equals the header's own length, so the section
        // follows directly.
        buffer.AddRange(BitConverter.GetBytes((ushort)65534));
        buffer.AddRange(BitConverter.GetBytes((ushort)0));
        buffer.AddRange(BitConverter.GetBytes(131078));
        buffer.AddRange(BitConverter.GetBytes(0ul));
        buffer.AddRange(BitConverter.GetBytes(0ul));
        buffer.AddRange(BitConverter.GetBytes(1u));
        buffer.AddRange(BitConverter.GetBytes(3587036418u));
        buffer.AddRange(BitConverter.GetBytes((ushort)11932));
        buffer.AddRange(BitConverter.GetBytes((ushort)4123));
        buffer.AddRange(BitConverter.GetBytes((ushort)38803));
        buffer.AddRange(new byte[] { 0x08, 0x00, 0x2b, 0x2c, 0xf9, 0xae });
        buffer.AddRange(BitConverter.GetBytes(48u));

        // Property count
        uint count = 0;
        // One slot for the code page, which is always written.
        count++;
        if (info.CompanyName != null) count++;
        if (info.FileDescription != null) count++;
        if (info.FileMajorPart != 0) count++;
        if (info.FileMinorPart != 0) count++;
        if (info.FileBuildPart != 0) count++;
        if (info.FileRevisionPart != 0) count++;
        if (info.ProductMajorPart != 0) count++;
        if (info.ProductMinorPart != 0) count++;
        if (info.ProductBuildPart != 0) count++;
        if (info.ResourceItems != null) count++;
        if (info.StringValues != null) count++;
        if (info.LegalCopyright != null) count++;
        if (info.LegalTrademarks != null) count++;
        if (info.ProductRevisionPart != 0) count++;
        // Five properties are always written below: ids 23, 11, 16, 19 and 22.
        count += 5;
        if (info.InternalName != null) count++;
        if (info.ProductName != null) count++;
        if (info.ProductVersion != null) count++;
        if (info.PrivateBuildText != null) count++;

        // Values start after the size and count fields and one 8-byte id/offset pair per property,
        // so count must match the writes exactly. With no optional values count is 6, headerLength
        // is 56, and the code page value lands 56 bytes into the section.
        uint headerLength = 8u + 8u * count;
        ByteBuffer2 header = new ByteBuffer2();
        ByteBuffer2 values = new ByteBuffer2();

        if (info.CodePage != 0)
        {
            WriteShortProperty(header, values, 1u, headerLength, info.CodePage);
        }
        else
        {
            WriteShortProperty(header, values, 1u, headerLength, 1252);
            // Writes 1252 and also stores it back into info, so the caller's object changes.
            info.CodePage = 1252;
        }
        if (info.CompanyName != null) WriteStringProperty(header, values, 2u, headerLength, info.CompanyName, (ushort)info.CodePage);
        if (info.FileDescription != null) WriteStringProperty(header, values, 3u, headerLength, info.FileDescription, (ushort)info.CodePage);
        if (info.FileMajorPart != 0) WriteIntProperty(header, values, 4u, headerLength, info.FileMajorPart);
        if (info.FileMinorPart != 0) WriteIntProperty(header, values, 5u, headerLength, info.FileMinorPart);
        if (info.FileBuildPart != 0) WriteIntProperty(header, values, 6u, headerLength, info.FileBuildPart);
        if (info.FileRevisionPart != 0) WriteIntProperty(header, values, 7u, headerLength, info.FileRevisionPart);
        if (info.ProductMajorPart != 0) WriteIntProperty(header, values, 8u, headerLength, info.ProductMajorPart);
        if (info.ProductMinorPart != 0) WriteIntProperty(header, values, 9u, headerLength, info.ProductMinorPart);
        if (info.ProductBuildPart != 0) WriteIntProperty(header, values, 10u, headerLength, info.ProductBuildPart);
        if (info.LegalCopyright != null) WriteStringProperty(header, values, 14u, headerLength, info.LegalCopyright, (ushort)info.CodePage);
        if (info.LegalTrademarks != null) WriteStringProperty(header, values, 15u, headerLength, info.LegalTrademarks, (ushort)info.CodePage);
        if (info.ProductRevisionPart != 0) WriteIntProperty(header, values, 17u, headerLength, info.ProductRevisionPart);

        if (info.InternalName != null) WriteStringProperty(header, values, 26u, headerLength, info.InternalName, (ushort)info.CodePage);
        if (info.ProductName != null) WriteStringProperty(header, values, 27u, headerLength, info.ProductName, (ushort)info.CodePage);
        if (info.ProductVersion != null) WriteStringProperty(header, values, 28u, headerLength, info.ProductVersion, (ushort)info.CodePage);
        if (info.PrivateBuildText != null) WriteStringProperty(header, values, 29u, headerLength, info.PrivateBuildText, (ushort)info.CodePage);

        // These are written whatever the fields hold: id 23 as 3, and ids 11 and 19 as false; only
        // ids 16 and 22 take their values from info.
        WriteIntProperty(header, values, 23u, headerLength, 3);
        WriteBoolProperty(header, values, 11u, headerLength, false);
        WriteBoolProperty(header, values, 16u, headerLength, info.IsSpecialBuild);
        WriteBoolProperty(header, values, 19u, headerLength, false);
        WriteBoolProperty(header, values, 22u, headerLength, info.IsInfoInferred);

        // The vectors come last in both the table and the value bytes.
        if (info.StringValues != null) WriteStringVector(header, values, 13u, headerLength, info.StringValues, (ushort)info.CodePage);
        if (info.ResourceItems != null) WriteTaggedEntries(header, values, 12u, headerLength, info.ResourceItems, (ushort)info.CodePage);

        // Section length: size field, count field and all property bytes
        buffer.AddRange(BitConverter.GetBytes((uint)(header.Length + values.Length + 8)));

        // Properties count
        buffer.AddRange(BitConverter.GetBytes(count));

        // The table goes first and the values after it, the order headerLength assumes when each
        // offset is computed.
        buffer.AddRange(header.ToArray());
        buffer.AddRange(values.ToArray());
        #endregion
        return buffer.ToArray();
    }

    /// <summary>
    /// Appends the id and offset to header and the vector bytes to values; labels are always
    /// written as tag 30 strings in codePage, never as UTF-16.
    /// </summary>
    private static void WriteTaggedEntries(ByteBuffer2 header, ByteBuffer2 values, uint id, uint headerLength, TaggedEntry[] entries, ushort codePage)
    {
        // Property id
        header.AddRange(BitConverter.GetBytes(id));
        // Offset
        header.AddRange(BitConverter.GetBytes((uint)(headerLength + values.Length)));

        int i;
        // Type
        values.AddRange(BitConverter.GetBytes((ushort)4108));
        // Padding
        values.AddRange(BitConverter.GetBytes((ushort)0));
        // The element count is two per entry, a label and a count, which ReadTaggedEntries halves.
        values.AddRange(BitConverter.GetBytes((uint)(entries.Length * 2)));

        System.Text.Encoding encoding;
        // Each entry is a tag 30 label followed by a single 4-byte write of 3, which covers the
        // tag and its 2 padding bytes, and then a 32-bit count. The reader skips the tag in one
        // 4-byte step.
        for (i = 0; i < entries.Length; i++)
        {
            // Value type (ANSI)
            values.AddRange(BitConverter.GetBytes((ushort)30));
            values.AddRange(BitConverter.GetBytes((ushort)0));
            // String length (including the terminating null)
            values.AddRange(BitConverter.GetBytes((uint)(entries[i].Label.Length + 1)));

            // Code page 65001 uses Encoding.UTF8; any other page goes through
            // Encoding.GetEncoding, which throws for pages the runtime does not provide.
            if (codePage == 65001) values.AddRange(System.Text.Encoding.UTF8.GetBytes(entries[i].Label));
            else
            {
                encoding = System.Text.Encoding.GetEncoding(codePage);
                values.AddRange(encoding.GetBytes(entries[i].Label));
            }
            // The terminating zero byte is the one counted in the length written above.
            values.Add(0);

            // Value type
            values.AddRange(BitConverter.GetBytes(3));

            // Value
            values.AddRange(BitConverter.GetBytes(entries[i].Count));
        }
    }

    /// <summary>
    /// Writes a tag 4126 vector. Each string is written as its length including the terminator, its
    /// encoded bytes and a zero, with no padding between strings.
    /// </summary>
    private static void WriteStringVector(ByteBuffer2 header, ByteBuffer2 values, uint id, uint headerLength, string[] strings, ushort codePage)
    {
        // ID
        header.AddRange(BitConverter.GetBytes(id));
        // Offset
        header.AddRange(BitConverter.GetBytes((uint)(headerLength + values.Length)));

        // Type
        values.AddRange(BitConverter.GetBytes((ushort)4126));
        // Padding
        values.AddRange(BitConverter.GetBytes((ushort)0));
        // Counts strings directly, unlike the tagged-entry vector, which counts two elements per
        // entry.
        values.AddRange(BitConverter.GetBytes((uint)strings.Length));

        System.Text.Encoding encoding;
        for (int i = 0; i < strings.Length; i++)
        {
            // String length (including the terminating null)
            values.AddRange(BitConverter.GetBytes((uint)(strings[i].Length + 1)));
            if (codePage == 65001) values.AddRange(System.Text.Encoding.UTF8.GetBytes(strings[i]));
            else
            {
                encoding = System.Text.Encoding.GetEncoding(codePage);
                values.AddRange(encoding.GetBytes(strings[i]));
            }
            values.Add(0);
        }
    }
}
