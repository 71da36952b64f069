/// <summary>
/// Reads and writes typed values in a property set byte layout kept in data, which is either read
/// from a sector chain or given as an array. Readers take an offset into data and decode code-page
/// strings, UTF-16 strings and 64-bit times split into two ints. The static writers fill two
/// buffers in step: the index gets a property id and an offset, and the values buffer gets a 4-byte
/// type tag and the value. Each offset is baseOffset plus the values length before the append, so
/// one set needs the same baseOffset passed to every writer.
/// </summary>
internal class PropertyCodec : SectorChainStream {
public PropertyCodec(System.IO.Stream stream, ISectorChain sectorChain, uint sectorSize, uint startSector) : base(stream, sectorChain, sectorSize, startSector) {
}
/// <summary>
/// The array becomes data directly and no chain is read; the implicit base constructor still
/// supplies an empty memory stream.
/// </summary>
public PropertyCodec(byte[] bytes) {
data = bytes;
startSector = 0u;
}
protected uint TransactionSignature {
get {
return System.BitConverter.ToUInt32(data, 24);
}
}
protected string ReadCodePageString(int offset, uint maxLength, ushort codePage) {
ByteBuffer2 buffer = new ByteBuffer2();
// Copies bytes until a zero byte or maxLength bytes, whichever comes first, so the terminator is
// never part of the result.
for (int i = 0; i < maxLength; i++) {
byte value = data[offset + i];
if (value == 0) {
break;
}
buffer.Add(value);
}
// Code page 65001 is decoded with UTF8 directly; any other value goes through
// Encoding.GetEncoding, which throws for a code page the runtime does not provide.
if (codePage == 65001) {
return System.Text.Encoding.UTF8.GetString(buffer.ToArray(), 0, buffer.Length);
}
return System.Text.Encoding.GetEncoding(codePage).GetString(buffer.ToArray(), 0, buffer.Length);
}
protected string ReadUnicodeString(int offset, uint byteCount) {
ByteBuffer2 buffer = new ByteBuffer2();
// Takes two bytes at a time and stops at the first zero pair, so a UTF-16 null ends the string.
for (int i = 0; i < byteCount - 1u; i += 2) {
byte low = data[offset + i];
byte high = data[offset + i + 1];
if (low == 0 && high == 0) {
break;
}
buffer.Add(low);
buffer.Add(high);
}
return System.Text.Encoding.Unicode.GetString(buffer.ToArray(), 0, buffer.Length);
}
protected string ReadTypedString(int offset, ushort codePage) {
// Layout is a 2-byte type, 2 skipped bytes, a 4-byte count, then content; tag 30 is read as
// code-page bytes, tag 31 as UTF-16 with the count as byte limit, and any other tag yields null.
short type = System.BitConverter.ToInt16(data, offset);
offset += 4;
uint count = System.BitConverter.ToUInt32(data, offset);
offset += 4;
if (type == 30) {
ByteBuffer2 buffer = new ByteBuffer2();
for (int i = 0; i < count; i++) {
if (data[offset + i] == 0) {
break;
}
buffer.Add(data[offset + i]);
}
if (codePage == 65001) {
return System.Text.Encoding.UTF8.GetString(buffer.ToArray(), 0, buffer.Length);
}
return System.Text.Encoding.GetEncoding(codePage).GetString(buffer.ToArray(), 0, buffer.Length);
}
if (type == 31) {
return ReadUnicodeString(offset, count);
}
return null;
}
protected Point2i ReadFileTime(int offset) {
Point2i value = default(Point2i);
// Skips the 4-byte type tag, then puts the low 32 bits in Y and the high 32 bits in X, the split
// SummaryInformation uses.
offset += 4;
value.Y = System.BitConverter.ToInt32(data, offset);
value.X = System.BitConverter.ToInt32(data, offset + 4);
return value;
}
protected static void WriteStringProperty(ByteBuffer2 index, ByteBuffer2 values, uint propertyId, uint baseOffset, string text, ushort codePage) {
index.AddRange(System.BitConverter.GetBytes(propertyId));
index.AddRange(System.BitConverter.GetBytes((uint)(baseOffset + values.Length)));
values.AddRange(EncodeString(text, codePage));
}
protected static void WriteFileTimeProperty(ByteBuffer2 index, ByteBuffer2 values, uint propertyId, uint baseOffset, Point2i fileTime) {
index.AddRange(System.BitConverter.GetBytes(propertyId));
index.AddRange(System.BitConverter.GetBytes((uint)(baseOffset + values.Length)));
values.AddRange(System.BitConverter.GetBytes(64u));
values.AddRange(System.BitConverter.GetBytes((uint)fileTime.Y));
values.AddRange(System.BitConverter.GetBytes((uint)fileTime.X));
}
protected static void WriteShortProperty(ByteBuffer2 index, ByteBuffer2 values, uint propertyId, uint baseOffset, short value) {
index.AddRange(System.BitConverter.GetBytes(propertyId));
index.AddRange(System.BitConverter.GetBytes((uint)(baseOffset + values.Length)));
values.AddRange(System.BitConverter.GetBytes(2u));
values.AddRange(System.BitConverter.GetBytes(value));
// Two zero bytes pad the short so the value takes 8 bytes with its tag.
values.AddRange(System.BitConverter.GetBytes((short)0));
}
protected static void WriteIntProperty(ByteBuffer2 index, ByteBuffer2 values, uint propertyId, uint baseOffset, int value) {
index.AddRange(System.BitConverter.GetBytes(propertyId));
index.AddRange(System.BitConverter.GetBytes((uint)(baseOffset + values.Length)));
values.AddRange(System.BitConverter.GetBytes(3u));
values.AddRange(System.BitConverter.GetBytes(value));
}
protected static void WriteBoolProperty(ByteBuffer2 index, ByteBuffer2 values, uint propertyId, uint baseOffset, bool value) {
index.AddRange(System.BitConverter.GetBytes(propertyId));
index.AddRange(System.BitConverter.GetBytes((uint)(baseOffset + values.Length)));
values.AddRange(System.BitConverter.GetBytes(11u));
// True is stored as 65535 and false as 0, each as a 4-byte int after the tag.
if (value) {
values.AddRange(System.BitConverter.GetBytes(65535));
} else {
values.AddRange(System.BitConverter.GetBytes(0));
}
}
protected static byte[] EncodeString(string text, ushort codePage) {
ByteBuffer2 buffer = new ByteBuffer2();
System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(codePage);
buffer.AddRange(encoding.GetBytes(text));
// One zero terminator is added, then padding to a multiple of 4, and the length counts both: "abc"
// in a single-byte code page gives 4 content bytes, length 4 and 12 bytes in all.
buffer.Add(0);
while (buffer.Length % 4 != 0) {
buffer.Add(0);
}
uint length = (uint)buffer.Length;
// Each insert goes to the front, so the final order is tag 30, two zero bytes, the length, then
// the content.
buffer.InsertRange(0, System.BitConverter.GetBytes(length));
buffer.InsertRange(0, System.BitConverter.GetBytes((ushort)0));
buffer.InsertRange(0, System.BitConverter.GetBytes((ushort)30));
return buffer.ToArray();
}
}
