/*
 * Encrypts the full contents of an input stream with a password, then writes the result into this
 * compound file together with a fixed set of storages and streams. Each directory entry gets a
 * fixed red or black colour and fixed child and sibling ids, forming the balanced tree that
 * compound-file directories use. Save then writes everything to the stream given to the
 * constructor.
 */
using System.IO;

internal class TableLoader2 : CompoundFile
{
    public TableLoader2(Stream stream, bool leaveOpen) : base(stream, leaveOpen)
    {
    }

    internal void LoadFromStream(Stream stream, string password, EncryptedContainer container)
    {
        // The whole input is buffered in memory from position zero, whatever the stream's current
        // position was.
        byte[] buffer = new byte[stream.Length];
        byte[] data = buffer;
        stream.Seek(0L, SeekOrigin.Begin);
        stream.Read(data, 0, (int)stream.Length);

        SignatureBlock signature;
        // The container is passed by ref, so the encryption step may replace it; the entry added
        // near the end uses whichever object is current after this call.
        PasswordCrypto.EncryptWithPassword(data, password, ref container, out signature);

        // An existing directory is kept and extended rather than replaced.
        if (Directory == null)
        {
            Directory = new DirectoryTable();
        }

        int index = Directory.AddEntry(signature, ResourceStrings.DecodeString("", 59908), DirectoryEntryType.Stream);
        Directory.Entries[index].ColorFlag = ColorKind.Red;

        index = Directory.AddEntry(null, ResourceStrings.DecodeString("", 61799), DirectoryEntryType.Storage);
        Directory.Entries[index].ColorFlag = ColorKind.Red;
        // The child and sibling ids are hard-coded, so each entry is expected to land at one fixed
        // index; adding, removing or reordering AddEntry calls means updating every id.
        Directory.Entries[index].ChildId = 4u;

        index = Directory.AddEntry(new NamedPropertyBlock(), ResourceStrings.DecodeString("", 61421), DirectoryEntryType.Stream);
        Directory.Entries[index].ColorFlag = ColorKind.Black;

        index = Directory.AddEntry(new PropertySet(), ResourceStrings.DecodeString("", 58969), DirectoryEntryType.Stream);
        Directory.Entries[index].ColorFlag = ColorKind.Black;
        Directory.Entries[index].LeftSiblingId = 3u;
        Directory.Entries[index].RightSiblingId = 5u;

        index = Directory.AddEntry(null, ResourceStrings.DecodeString("", 63032), DirectoryEntryType.Storage);
        Directory.Entries[index].ColorFlag = ColorKind.Black;
        Directory.Entries[index].RightSiblingId = 7u;
        Directory.Entries[index].ChildId = 6u;

        index = Directory.AddEntry(new StorageStream(), ResourceStrings.DecodeString("", 63608), DirectoryEntryType.Stream);
        Directory.Entries[index].ColorFlag = ColorKind.Black;

        index = Directory.AddEntry(null, ResourceStrings.DecodeString("", 57610), DirectoryEntryType.Storage);
        Directory.Entries[index].ColorFlag = ColorKind.Red;
        Directory.Entries[index].ChildId = 8u;

        index = Directory.AddEntry(null, ResourceStrings.DecodeString("", 58069), DirectoryEntryType.Storage);
        Directory.Entries[index].ColorFlag = ColorKind.Black;
        Directory.Entries[index].ChildId = 9u;

        index = Directory.AddEntry(new ArchiveIndex(), ResourceStrings.DecodeString("", 60171), DirectoryEntryType.Stream);
        Directory.Entries[index].ColorFlag = ColorKind.Black;

        index = Directory.AddEntry(container, ResourceStrings.DecodeString("", 57915), DirectoryEntryType.Stream);
        Directory.Entries[index].LeftSiblingId = 2u;
        Directory.Entries[index].RightSiblingId = 1u;
        Directory.Entries[index].ColorFlag = ColorKind.Black;

        // The root points at the container entry, which acts as the top of the tree below the
        // root.
        Directory.RootEntry.ChildId = 10u;

        // The output goes to BaseStream, not to the stream that was read.
        Save(BaseStream);
    }
}
