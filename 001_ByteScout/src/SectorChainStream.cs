/// <summary>
/// Presents a chain of sectors as one byte array, or acts as a writable in-memory stream. The
/// reading constructor follows the chain at once through ISectorChain.GetNext and stores the bytes
/// in data, so subclasses can parse data in their own constructors; the parameterless one leaves
/// data null, so Length and GetData report the memory stream instead.
/// </summary>
internal class SectorChainStream {
protected System.IO.Stream baseStream;
protected ISectorChain sectorChain;
protected int sectorSize;
protected uint startSector;
protected byte[] data;
public SectorChainStream(System.IO.Stream stream, ISectorChain chain, uint size, uint start) {
baseStream = stream;
sectorChain = chain;
sectorSize = (int)size;
startSector = start;
data = ReadChain();
}
public SectorChainStream() {
baseStream = new System.IO.MemoryStream();
startSector = 0u;
}
public uint StartSector {
get {
return startSector;
}
}
public uint SectorSize {
get {
return (uint)sectorSize;
}
}
public byte[] ReadChain() {
uint sector = startSector;
uint previous = 0u;
byte[] buffer = new byte[sectorSize];
// Sector numbers from a MemorySectorTable map straight to stream positions; any other chain skips
// one leading sector, so sector 3 of 512 bytes is read at 2048.
int headerSectors = sectorChain is MemorySectorTable ? 0 : 1;
using (System.IO.MemoryStream output = new System.IO.MemoryStream(sectorSize * 8)) {
lock (baseStream) {
// A chain visiting more sectors than the stream can hold throws, so a looping chain cannot run
// forever.
long maxSectors = baseStream.Length / System.Math.Max(sectorSize, 1) + 1;
long sectorsRead = 0;
do {
if (++sectorsRead > maxSectors) {
throw new System.IO.InvalidDataException("Sector chain is longer than the underlying stream.");
}
// A seek is made only when the next sector does not directly follow the last one read.
if (previous == 0u || sector - previous != 1u) {
baseStream.Seek((sector + headerSectors) * sectorSize, System.IO.SeekOrigin.Begin);
}
previous = sector;
baseStream.Read(buffer, 0, sectorSize);
output.Write(buffer, 0, sectorSize);
sector = sectorChain.GetNext(sector);
} while (sector != 4294967294u);
}
byte[] result = output.ToArray();
output.Close();
return result;
}
}
public void WriteBytes(byte[] bytes) {
baseStream.Write(bytes, 0, bytes.Length);
}
public int Length {
get {
if (data != null) {
return data.Length;
}
return (int)baseStream.Length;
}
}
public virtual byte[] GetData() {
if (data != null) {
return data;
}
// The position is left at the end afterwards, so later WriteBytes calls append.
byte[] result = new byte[baseStream.Length];
baseStream.Seek(0L, System.IO.SeekOrigin.Begin);
baseStream.Read(result, 0, (int)baseStream.Length);
return result;
}
public void SetData(byte[] bytes) {
data = bytes;
}
}
