/// <summary>
/// LZW encoder using 256 as the clear code and 257 as end of data. New entries start at 258 and
/// codes are 9 to 12 bits wide. EncodeData walks the input, emitting a code each time the current
/// sequence stops matching the table. WriteCode packs those codes most-significant bit first into
/// output.
/// </summary>
class LzwCodec
{
private static readonly int MaxCodeLength;
private static readonly int EndOfData;
private static readonly int ClearTable;
private byte[] input;
private System.IO.MemoryStream output;
private int bytesWritten;
private int bitBuffer;
private int bitCount;
private int nextCode=258;
private int codeLength=9;
private LzwCodec(byte[] data) {
input=data;
}
public static byte[] Encode(byte[] data) {
LzwCodec codec=new
LzwCodec(data){
output=new
System.IO.MemoryStream()
};
return
codec.EncodeData();
}
private void WriteCode(int code) {
// Codes are packed into the top of the 32-bit bitBuffer, straight after the bitCount pending bits.
// For example, with no pending bits a 9-bit code is shifted left 23 places. Each whole byte is
// then written from the top, and the leftover bits are kept.
int bits=codeLength+bitCount;
int shifted=code<<32-bits;
bitBuffer|=shifted;
while(bits>=8){
output.WriteByte((byte)
((bitBuffer>>24)&255));
bytesWritten++;
bitBuffer<<=8;
bits-=8;
}
bitCount=bits;
if(code==
EndOfData)
output.WriteByte(
(byte)
((bitBuffer>>24)&255));
}
private byte[] EncodeData() {
ByteArrayTable table=new ByteArrayTable();
WriteCode(ClearTable);
// The input must not be empty, since input[0] is read unconditionally.
byte
current=input[0];
byte[]
prefix=new byte[]{
current};
for(int index=1;index<
input.Length;
index++) {
current=
input[index];
byte[] candidate=new
byte[prefix.Length+
1];
System.Array.Copy(prefix,0,
candidate,0,prefix.Length);
candidate[candidate.Length-1]=current;
// The prefix grows while the table still knows it. For "ABAB", A and B are emitted as 65 and 66
// while AB=258 and BA=259 are added. The final AB is then emitted as 258.
if(
table.ContainsSequence(candidate))
prefix=candidate;
else {
WriteCode(table[prefix]);
// When the code space is used up, the table is cleared and widths start again at 9 bits instead of
// a new entry being added.
if(nextCode==
4096) {
WriteCode(ClearTable);
table=new
ByteArrayTable();
codeLength=9;
nextCode=258;
}else{
table.Add(candidate,nextCode++);
// The width grows once nextCode passes a power of two. For example, adding code 512 makes nextCode
// 513, so codes become 10 bits.
if(codeLength<MaxCodeLength&&nextCode==
(1<<codeLength)+
1)
codeLength++;
}
prefix=new
byte[]{current};
}
}
WriteCode(table[prefix]);
WriteCode(EndOfData);
return
output.ToArray();
}
static LzwCodec(){
MaxCodeLength=12;
EndOfData=257;
ClearTable=256;
}
}
