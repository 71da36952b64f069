/// <summary>
/// Holds the directory entries of a sector-based compound file, either as a fresh table with only a
/// root entry or parsed from a sector chain in 128-byte records. After parsing, the numeric child
/// and sibling ids in each record become direct references to other entries of the same list, with
/// uint.MaxValue meaning no link. Entries are looked up by name or by root type, AddEntry appends
/// new entries, and AllocateSectors packs every small stream into one shared mini stream attached
/// to the root while recording each stream's chain in a sector table.
/// </summary>
internal class DirectoryTable : SectorChainStream {
private DirectoryEntryCollection entries;
public DirectoryTable() {
entries = new DirectoryEntryCollection();
DirectoryEntry root = new DirectoryEntry();
root.Name = ResourceStrings.DecodeString("", 62326);
root.ObjectType = DirectoryEntryType.Root;
root.ColorFlag = ColorKind.Black;
entries.Add(root);
}
public DirectoryTable(System.IO.Stream stream, SectorTable sectorTable, uint sectorSize, uint startSector) : base(stream, sectorTable, sectorSize, startSector) {
entries = new DirectoryEntryCollection();
// The base constructor has already read the whole chain into data, so records are cut from it in
// order, and a record's position in the list is the id other records use to point at it.
for (int offset = 0; offset < data.Length; offset += 128) {
entries.Add(new DirectoryEntry(data, offset));
}
// Links are resolved in a second pass because a record can point at entries that come after it.
for (int i = 0; i < entries.Count; i++) {
DirectoryEntry entry = entries[i];
if (entry.ChildId != uint.MaxValue) {
entry.Child = entries[(int)entry.ChildId];
}
if (entry.LeftSiblingId != uint.MaxValue) {
entry.LeftSibling = entries[(int)entry.LeftSiblingId];
}
if (entry.RightSiblingId != uint.MaxValue) {
entry.RightSibling = entries[(int)entry.RightSiblingId];
}
}
}
public DirectoryEntry FindEntry(string name) {
for (int i = 0; i < entries.Count; i++) {
if (entries[i].Name == name) {
return entries[i];
}
}
return null;
}
public DirectoryEntryCollection Entries {
get {
return entries;
}
}
public DirectoryEntry RootEntry {
get {
// Entry 0 is tried first; otherwise the whole list is scanned, and the exception is thrown only
// when no entry has the root type.
if (entries[0].ObjectType == DirectoryEntryType.Root) {
return entries[0];
}
for (int i = 0; i < entries.Count; i++) {
if (entries[i].ObjectType == DirectoryEntryType.Root) {
return entries[i];
}
}
throw new System.Exception(ResourceStrings.DecodeString("", 58901));
}
}
public DirectoryEntry PrimaryNamedEntry {
get {
return FindEntry(ResourceStrings.DecodeString("", 62090));
}
}
public DirectoryEntry SecondaryNamedEntry {
get {
return FindEntry(ResourceStrings.DecodeString("", 57536));
}
}
public int AddEntry(SectorChainStream stream, string name, DirectoryEntryType type) {
DirectoryEntry entry = new DirectoryEntry();
entry.streamData = stream;
entry.Name = name;
entry.ObjectType = type;
// The current last entry gets the index the new entry is about to take: with 3 entries, index 2
// gets 3, the new entry lands at 3, and 3 is returned.
entries[entries.Count - 1].sectorIndex = entries.Count;
entries.Add(entry);
return entries.Count - 1;
}
public void AllocateSectors(ref MemorySectorTable sectorTable, uint cutoff, ushort sectorSize) {
// An existing table is flushed before reuse and a null one is created, so the caller gets a table
// back through ref either way.
if (sectorTable != null) {
sectorTable.Flush();
} else {
sectorTable = new MemorySectorTable();
}
DirectoryEntry root = RootEntry;
SectorChainStream miniStream = new SectorChainStream();
int sector = 0;
for (int i = 1; i < entries.Count; i++) {
DirectoryEntry entry = entries[i];
// Entry 0 is skipped, and only stream entries with data shorter than cutoff are packed here.
if (entry.ObjectType == DirectoryEntryType.Stream && entry.streamData != null && entry.streamData.Length < cutoff) {
miniStream.WriteBytes(entry.streamData.GetData());
// Padding keeps each stream on a sector boundary, e.g. 150 bytes with 64-byte sectors gets 42 zero
// bytes.
if (entry.streamData.Length % sectorSize != 0) {
byte[] padding = new byte[sectorSize - entry.streamData.Length % sectorSize];
miniStream.WriteBytes(padding);
}
entry.StartSector = (uint)sector;
entry.StreamSize = (uint)entry.streamData.Length;
int sectorCount = MathUtil.CeilingDivide((int)entry.StreamSize, sectorSize);
// The chain is consecutive indices ending in the end-of-chain marker: the 150-byte stream at
// sector 0 takes three sectors, giving 1, 2, then the marker, and the next stream starts at sector
// 3.
for (int n = 0; n < sectorCount - 1; n++) {
sectorTable.Append((uint)(sector + n + 1));
}
sectorTable.Append(4294967294u);
sector += sectorCount;
}
}
// The root takes the mini stream only when at least one stream was packed into it.
if (miniStream.Length > 0) {
root.streamData = miniStream;
root.StreamSize = (uint)miniStream.Length;
}
}
}
