/*
 * Reads and builds an encrypted container of named sections. Its first 8 bytes hold the section
 * table's offset and size. ReadSections decrypts that header, then the table, then each section's
 * data under a key derived from the section's Id. EncryptedPackage data goes to
 * SummaryInformationCodec, EncryptionInfo data to VersionResource, and any other section is kept
 * as raw decrypted bytes. BuildContainer writes a header, section data and a table from a
 * Workbook, and the four properties stay null until ReadSections has run.
 */
using System;
using System.IO;

class ProtectedContainer : SectorChainStream
{
    private SummaryInformationCodec summaryCodec;
    private VersionResource versionResource;
    private SectionEntry[] sections;
    private byte[][] sectionBytes;

    public ProtectedContainer(Stream stream, ISectorChain chain, uint sector, uint size) : base(stream, chain, sector, size) { }
    public ProtectedContainer(Workbook workbook)
    {
        data = BuildContainer(workbook);
        startSector = 0;
    }

    public void ReadSections(string password, uint keySize, byte[] salt)
    {
        // This key decrypts only the 8-byte header; each section below gets its own key from
        // DeriveKeyAtIndex, which overwrites this one.
        byte[] key = CryptoHelper2.DeriveKey(2, keySize, salt, password);
        byte[] header = new byte[8];
        Array.Copy(data, header, 8);
        header = Rc4Cipher.TransformWithKey(key, header);
        uint tableOffset = BitConverter.ToUInt32(header, 0);
        uint tableSize = BitConverter.ToUInt32(header, 4);
        // The sum is taken in ulong so a huge offset cannot wrap past the check: offset 0xFFFFFFF0
        // plus size 0x20 exceeds the length instead of wrapping to 0x10.
        if ((ulong)tableOffset + tableSize > (ulong)data.Length)
            throw new InvalidDataException("Section table lies outside the container.");
        byte[] table = new byte[tableSize];
        Array.Copy(data, (int)tableOffset, table, 0, (int)tableSize);
        table = Rc4Cipher.TransformWithKey(key, table);
        uint count = BitConverter.ToUInt32(table, 0);
        // An entry takes at least 18 bytes (16 fixed plus a 2-byte terminator for an empty name),
        // so a 58-byte table allows at most (58-4)/18 = 3 entries; a corrupt count is rejected
        // before it sizes the array.
        if (count > (uint)(table.Length - 4) / 18u)
            throw new InvalidDataException("Section count exceeds the section table.");
        SectionEntry[] entries = new SectionEntry[count];
        int position = 4;
        for (int i = 0; i < count; i++)
        {
            entries[i] = new SectionEntry(table, position);
            // Entries vary in length, so the next one starts TotalLength bytes later; a
            // 16-character name advances 16 + 32 + 2 = 50 bytes.
            position += (int)entries[i].TotalLength;
            if ((ulong)entries[i].DataOffset + entries[i].DataSize > (ulong)data.Length)
                throw new InvalidDataException("Section data lies outside the container.");
            if (entries[i].Name == "EncryptedPackage")
            {
                byte[] bytes = new byte[entries[i].DataSize];
                Array.Copy(data, (int)entries[i].DataOffset, bytes, 0, (int)entries[i].DataSize);
                // The key comes from the Id stored in the table entry, not from the entry's
                // position in the loop.
                key = CryptoHelper2.DeriveKeyAtIndex(2, keySize, salt, password, entries[i].Id);
                bytes = Rc4Cipher.TransformWithKey(key, bytes);
                summaryCodec = new SummaryInformationCodec(bytes);
                continue;
            }
            if (entries[i].Name == "EncryptionInfo")
            {
                byte[] bytes = new byte[entries[i].DataSize];
                Array.Copy(data, (int)entries[i].DataOffset, bytes, 0, (int)entries[i].DataSize);
                key = CryptoHelper2.DeriveKeyAtIndex(2, keySize, salt, password, entries[i].Id);
                bytes = Rc4Cipher.TransformWithKey(key, bytes);
                versionResource = new VersionResource(bytes);
                continue;
            }
            {
                // The arrays are allocated on the first unnamed entry, sized as the count minus
                // the two named sections, and each entry is stored at its table index i.
                if (sections == null)
                {
                    sections = new SectionEntry[(int)count - 2];
                    sectionBytes = new byte[(int)count - 2][];
                }
                sections[i] = entries[i];
                byte[] bytes = new byte[entries[i].DataSize];
                Array.Copy(data, (int)entries[i].DataOffset, bytes, 0, (int)entries[i].DataSize);
                key = CryptoHelper2.DeriveKeyAtIndex(2, keySize, salt, password, entries[i].Id);
                sectionBytes[i] = Rc4Cipher.TransformWithKey(key, bytes);
            }
        }
    }

    /// <summary>
    /// Decodes the summary section again on every read; null until ReadSections has met an
    /// EncryptedPackage entry.
    /// </summary>
    public SummaryInformation Manifest { get { return summaryCodec == null ? null : summaryCodec.DeserializeSummary(); } }

    public VersionInfo VersionInfo { get { return versionResource == null ? null : versionResource.Parse(); } }

    public SectionEntry[] Sections { get { return sections == null ? null : sections; } }

    public byte[][] SectionBytes { get { return sectionBytes == null ? null : sectionBytes; } }

    public static byte[] BuildContainer(Workbook workbook)
    {
        // body collects the encrypted section data and table collects the plain entry bytes. index
        // is the running section Id, shared by the thumbnails and both fixed sections, and it
        // selects each section's key.
        ByteBuffer2 body = new ByteBuffer2();
        ByteBuffer2 table = new ByteBuffer2();
        int index = 0;
        byte[] key;
        if (workbook.Thumbnails != null)
        {
            for (int k = 0; k < workbook.Thumbnails.Length; k++)
            {
                workbook.Sections[k].Id = (ushort)index;
                table.AddRange(workbook.Sections[k].ToBytes());
                key = CryptoHelper2.DeriveKeyAtIndex(2, workbook.EncryptionKeySize, workbook.RawData, workbook.Password, index);
                body.AddRange(Rc4Cipher.TransformWithKey(key, workbook.Thumbnails[k]));
                index++;
            }
        }

        byte[] bytes = SummaryInformationCodec.SerializeSummary(workbook.DocumentProperties);
        SectionEntry entry = new SectionEntry("EncryptedPackage");
        entry.Id = (ushort)index;
        // The 8 accounts for the header inserted at the front at the end, which shifts all data;
        // after 100 bytes of thumbnails this DataOffset is 108.
        entry.DataOffset = (uint)(body.Length + 8);
        entry.DataSize = (uint)bytes.Length;
        table.AddRange(entry.ToBytes());
        key = CryptoHelper2.DeriveKeyAtIndex(2, workbook.EncryptionKeySize, workbook.RawData, workbook.Password, index);
        body.AddRange(Rc4Cipher.TransformWithKey(key, bytes));
        index++;

        bytes = VersionResource.Serialize(workbook.SharedStrings);
        entry = new SectionEntry("DocumentSummaryInformation");
        entry.Id = (ushort)index;
        entry.DataOffset = (uint)(body.Length + 8);
        entry.DataSize = (uint)bytes.Length;
        table.AddRange(entry.ToBytes());
        key = CryptoHelper2.DeriveKeyAtIndex(2, workbook.EncryptionKeySize, workbook.RawData, workbook.Password, index);
        body.AddRange(Rc4Cipher.TransformWithKey(key, bytes));
        index++;

        ByteBuffer2 header = new ByteBuffer2();
        // The table will start right after all section data, so its offset is the body length plus
        // the header. Its size adds 4 for the section count prepended next, which equals index,
        // the number of sections written.
        header.AddRange(BitConverter.GetBytes((uint)(body.Length + 8)));
        header.AddRange(BitConverter.GetBytes((uint)(table.Length + 4)));
        table.InsertRange(0, BitConverter.GetBytes((uint)index));
        // The table and the header are both encrypted under the index-0 key. The header is
        // inserted last so that the 8-byte shift assumed by every DataOffset holds.
        key = CryptoHelper2.DeriveKeyAtIndex(2, workbook.EncryptionKeySize, workbook.RawData, workbook.Password, 0);
        body.AddRange(Rc4Cipher.TransformWithKey(key, table.ToArray()));
        body.InsertRange(0, Rc4Cipher.TransformWithKey(key, header.ToArray()));
        return body.ToArray();
    }
}
