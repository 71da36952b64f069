/// <summary>
/// Pairs a sector-chain stream with a NameTable2 parsed from its bytes, or builds a default name
/// table and uses its bytes as the stream data.
/// </summary>
internal class StorageStream : SectorChainStream {
private NameTable2 nameTable;
public StorageStream(System.IO.Stream stream, ISectorChain sectorChain, uint sectorSize, uint startSector) : base(stream, sectorChain, sectorSize, startSector) {
nameTable = new NameTable2(data);
}
public StorageStream() {
nameTable = new NameTable2();
data = nameTable.GetBytes();
}
public NameTable2 NameTable {
get {
return nameTable;
}
}
}
