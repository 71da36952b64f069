/// <summary>
/// Converts between SummaryInformation and a property set byte layout. DeserializeSummary reads a
/// property count at byte 52 and 8-byte id and offset pairs from byte 56, resolving each offset
/// against byte 48 where the section begins. SerializeSummary writes a 48-byte header ending in
/// that section offset, then the section size, the count, the index and the values, the layout the
/// reader expects. Only set fields are written, so zero counts and times read back as zero and null
/// strings stay null.
/// </summary>
internal class SummaryInformationCodec : PropertyCodec {
public SummaryInformationCodec(System.IO.Stream stream, ISectorChain sectorChain, uint sectorSize, uint startSector) : base(stream, sectorChain, sectorSize, startSector) {
}
public SummaryInformationCodec(byte[] bytes) : base(bytes) {
}
/// <summary>
/// Serializing at construction also changes info.CodePage to 1252 when it was 0.
/// </summary>
public SummaryInformationCodec(SummaryInformation info) : base(SerializeSummary(info)) {
}
public SummaryInformation DeserializeSummary() {
SummaryInformation info = new SummaryInformation();
uint propertyCount = System.BitConverter.ToUInt32(data, 52);
// Strings are decoded with 1252 until property 1 is met, so strings indexed before it do not use
// the stored code page.
ushort codePage = 1252;
for (int i = 0; i < propertyCount; i++) {
uint propertyId = System.BitConverter.ToUInt32(data, i * 8 + 56);
uint propertyOffset = System.BitConverter.ToUInt32(data, i * 8 + 60);
// Offsets count from the section start at byte 48, and each value begins with a 4-byte type tag,
// which is why numbers are read at position + 4.
int position = (int)propertyOffset + 48;
// Ids not listed, such as 17, are ignored.
switch (propertyId) {
case 1:
codePage = System.BitConverter.ToUInt16(data, position + 4);
break;
case 2:
info.Title = ReadTypedString(position, codePage);
break;
case 3:
info.Subject = ReadTypedString(position, codePage);
break;
case 4:
info.Author = ReadTypedString(position, codePage);
break;
case 5:
info.Keywords = ReadTypedString(position, codePage);
break;
case 6:
info.Comments = ReadTypedString(position, codePage);
break;
case 7:
info.Template = ReadTypedString(position, codePage);
break;
case 8:
info.LastSavedBy = ReadTypedString(position, codePage);
break;
case 9:
info.RevisionNumber = ReadTypedString(position, codePage);
break;
case 10:
info.editTimeValue = ReadFileTime(position);
break;
case 11:
info.lastPrintedTimeValue = ReadFileTime(position);
break;
case 12:
info.createdTimeValue = ReadFileTime(position);
break;
case 13:
info.lastSavedTimeValue = ReadFileTime(position);
break;
case 14:
info.PageCount = System.BitConverter.ToInt32(data, position + 4);
break;
case 15:
info.WordCount = System.BitConverter.ToInt32(data, position + 4);
break;
case 16:
info.CharacterCount = System.BitConverter.ToInt32(data, position + 4);
break;
case 18:
info.ApplicationName = ReadTypedString(position, codePage);
break;
case 19:
info.Security = System.BitConverter.ToInt32(data, position + 4);
break;
}
}
info.CodePage = (short)codePage;
return info;
}
public static byte[] SerializeSummary(SummaryInformation info) {
ByteBuffer2 output = new ByteBuffer2();
// The header adds up to 48 bytes: 2, 2, 4, 8, 8, 4, four 4-byte words and the 4-byte section
// offset.
output.AddRange(System.BitConverter.GetBytes((ushort)65534));
output.AddRange(System.BitConverter.GetBytes((ushort)0));
output.AddRange(System.BitConverter.GetBytes(131078u));
output.AddRange(System.BitConverter.GetBytes(0ul));
output.AddRange(System.BitConverter.GetBytes(0ul));
output.AddRange(System.BitConverter.GetBytes(1u));
output.AddRange(System.BitConverter.GetBytes(4070540768u));
output.AddRange(System.BitConverter.GetBytes(275271673u));
output.AddRange(System.BitConverter.GetBytes(561579u));
output.AddRange(System.BitConverter.GetBytes(3652396843u));
// This 48 is the section offset the reader adds to every property offset.
output.AddRange(System.BitConverter.GetBytes(48u));
bool hasEditTime = info.editTimeValue.X != 0 || info.editTimeValue.Y != 0;
bool hasLastPrintedTime = info.lastPrintedTimeValue.X != 0 || info.lastPrintedTimeValue.Y != 0;
bool hasCreatedTime = info.createdTimeValue.X != 0 || info.createdTimeValue.Y != 0;
bool hasLastSavedTime = info.lastSavedTimeValue.X != 0 || info.lastSavedTimeValue.Y != 0;
// Starts at 1 for the code page property, which is always written; each condition below must match
// the one guarding its write, or the stored count and the index disagree.
uint propertyCount = 1u;
if (info.Title != null) {
propertyCount++;
}
if (info.Subject != null) {
propertyCount++;
}
if (info.Author != null) {
propertyCount++;
}
if (info.Keywords != null) {
propertyCount++;
}
if (info.Comments != null) {
propertyCount++;
}
if (info.Template != null) {
propertyCount++;
}
if (info.LastSavedBy != null) {
propertyCount++;
}
if (info.RevisionNumber != null) {
propertyCount++;
}
if (hasEditTime) {
propertyCount++;
}
if (hasLastPrintedTime) {
propertyCount++;
}
if (hasCreatedTime) {
propertyCount++;
}
if (hasLastSavedTime) {
propertyCount++;
}
if (info.PageCount != 0) {
propertyCount++;
}
if (info.WordCount != 0) {
propertyCount++;
}
if (info.CharacterCount != 0) {
propertyCount++;
}
if (info.ApplicationName != null) {
propertyCount++;
}
if (info.Security != 0) {
propertyCount++;
}
// Value offsets skip the size and count fields and the index, e.g. 3 properties give 8 + 24 = 32,
// so the first value sits 32 bytes past the section start.
uint baseOffset = 8u + 8u * propertyCount;
ByteBuffer2 index = new ByteBuffer2();
ByteBuffer2 values = new ByteBuffer2();
// The zero code page is replaced on the caller's object as well as in the output.
if (info.CodePage == 0) {
info.CodePage = 1252;
}
PropertyCodec.WriteShortProperty(index, values, 1u, baseOffset, info.CodePage);
ushort codePage = (ushort)info.CodePage;
if (info.Title != null) {
PropertyCodec.WriteStringProperty(index, values, 2u, baseOffset, info.Title, codePage);
}
if (info.Subject != null) {
PropertyCodec.WriteStringProperty(index, values, 3u, baseOffset, info.Subject, codePage);
}
if (info.Author != null) {
PropertyCodec.WriteStringProperty(index, values, 4u, baseOffset, info.Author, codePage);
}
if (info.Keywords != null) {
PropertyCodec.WriteStringProperty(index, values, 5u, baseOffset, info.Keywords, codePage);
}
if (info.Comments != null) {
PropertyCodec.WriteStringProperty(index, values, 6u, baseOffset, info.Comments, codePage);
}
if (info.Template != null) {
PropertyCodec.WriteStringProperty(index, values, 7u, baseOffset, info.Template, codePage);
}
if (info.LastSavedBy != null) {
PropertyCodec.WriteStringProperty(index, values, 8u, baseOffset, info.LastSavedBy, codePage);
}
if (info.RevisionNumber != null) {
PropertyCodec.WriteStringProperty(index, values, 9u, baseOffset, info.RevisionNumber, codePage);
}
// ApplicationName is written before the times despite its id of 18; the reader finds properties by
// id, so index order does not affect it.
if (info.ApplicationName != null) {
PropertyCodec.WriteStringProperty(index, values, 18u, baseOffset, info.ApplicationName, codePage);
}
if (hasEditTime) {
PropertyCodec.WriteFileTimeProperty(index, values, 10u, baseOffset, info.editTimeValue);
}
if (hasLastPrintedTime) {
PropertyCodec.WriteFileTimeProperty(index, values, 11u, baseOffset, info.lastPrintedTimeValue);
}
if (hasCreatedTime) {
PropertyCodec.WriteFileTimeProperty(index, values, 12u, baseOffset, info.createdTimeValue);
}
if (hasLastSavedTime) {
PropertyCodec.WriteFileTimeProperty(index, values, 13u, baseOffset, info.lastSavedTimeValue);
}
if (info.PageCount != 0) {
PropertyCodec.WriteIntProperty(index, values, 14u, baseOffset, info.PageCount);
}
if (info.WordCount != 0) {
PropertyCodec.WriteIntProperty(index, values, 15u, baseOffset, info.WordCount);
}
if (info.CharacterCount != 0) {
PropertyCodec.WriteIntProperty(index, values, 16u, baseOffset, info.CharacterCount);
}
if (info.Security != 0) {
PropertyCodec.WriteIntProperty(index, values, 19u, baseOffset, info.Security);
}
// The section size counts its own 4 bytes, the count, the index and the values.
output.AddRange(System.BitConverter.GetBytes((uint)(index.Length + values.Length + 8)));
output.AddRange(System.BitConverter.GetBytes(propertyCount));
output.AddRange(index.ToArray());
output.AddRange(values.ToArray());
return output.ToArray();
}
}
