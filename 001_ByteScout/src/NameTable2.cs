/// <summary>
/// Wraps the bytes of a name table: a 4-byte version, a 4-byte name count, then length-prefixed
/// UTF-16 names. Parsing a source array decodes the names at once, the parameterless constructor
/// builds a one-name table with version 8, and GetBytes returns the array as stored.
/// </summary>
internal class NameTable2 {
private byte[] bytes;
private string[] names;
public NameTable2(byte[] source) {
bytes = source;
ParseNames();
}
public NameTable2() {
ByteBuffer2 buffer = new ByteBuffer2();
buffer.AddRange(System.BitConverter.GetBytes(8u));
buffer.AddRange(System.BitConverter.GetBytes(1u));
string name = ResourceStrings.DecodeString("", 57354);
int byteCount = System.Text.Encoding.Unicode.GetByteCount(name);
buffer.AddRange(System.BitConverter.GetBytes((uint)byteCount));
buffer.AddRange(System.Text.Encoding.Unicode.GetBytes(name));
// UTF-16 byte counts are even, so a count of the form 4k+2 gets two zero bytes to end the table on
// a 4-byte boundary.
if (byteCount % 4 == 2) {
buffer.AddRange(System.BitConverter.GetBytes((ushort)0));
}
bytes = buffer.ToArray();
}
private void ParseNames() {
uint count = NameCount;
// Each name takes at least 8 bytes, so a count larger than the bytes after the header divided by 8
// is rejected before allocating.
if (count > (uint)((bytes.Length - 8) / 8)) {
throw new System.IO.InvalidDataException("Name count exceeds the size of the name table.");
}
names = new string[(int)count];
int offset = 8;
for (int i = 0; i < names.Length; i++) {
uint length = System.BitConverter.ToUInt32(bytes, offset);
names[i] = System.Text.Encoding.Unicode.GetString(bytes, offset + 4, (int)length);
// The step covers the 4-byte length, the string and 4 more bytes plus length % 4, e.g. a 6-byte
// name moves the offset by 16.
offset += 8 + (int)length + (int)(length % 4u);
}
}
public uint FormatVersion {
get {
return System.BitConverter.ToUInt32(bytes, 0);
}
}
public uint NameCount {
get {
return System.BitConverter.ToUInt32(bytes, 4);
}
}
public string[] Names {
get {
return names;
}
}
public byte[] GetBytes() {
return bytes;
}
}
