/// <summary>
/// LZW decoder that produces one code's bytes per DecodeNext call. It points Buffer at the table
/// entry itself rather than copying it. Codes are read most-significant bit first. Code 256 resets
/// the table, and code 257 or the end of input stops decoding for good.
/// </summary>
class LzwDecodeStream : BufferedDecodeStream
{
private System.IO.Stream input;
private int earlyChange;
private byte[][] table;
private int nextCode;
private int codeLength;
private int bitBuffer;
private int bitCount;
private int previousCode;
private bool finished;
internal LzwDecodeStream(System.IO.Stream source,int earlyChangeValue) {
input=source;
earlyChange=earlyChangeValue;
// The first 256 slots hold single bytes. Slots 256 and 257 stay empty for the control codes.
table=new
byte[8192][];
for(int c=0;c<256;c++) {
table[c]=new
byte[1];
table[c][0]=(byte)c;
}
nextCode=258;codeLength=9;bitBuffer=0;bitCount=0;previousCode
=0;finished=false;
}
protected override int DecodeNext() {
if(finished)
return 0;
int code=
ReadCode();
if(code==-1||code==257){
finished=true;
return
0;
}
// The code after a clear is emitted directly and adds no entry, because there is no previous code
// to extend.
if(code==256) {
ResetTable();
code=ReadCode();
if(code==-1)
{
finished=true;return
0;
}
else if(code==257)
return 0;
previousCode=code;
if(table[code]==null) {
finished=true;
return
0;
}
return
SetBuffer(table[code]);
}
if(code<nextCode) {
byte[] entry=table[
code];
if(entry==null) {
finished=true;
return
0;
}
AddEntry(table[previousCode],entry[0]);
previousCode=code;
return
SetBuffer(entry);
}
// The code is not in the table yet, so it must be the previous sequence plus that sequence's own
// first byte. For example, previous "AB" gives "ABA", which is both added and output.
byte[] previous=table[
previousCode];
if(previous==null) {
finished=true;
return
0;
}
previous=Append(previous,previous[0]);
AddSequence(previous);
previousCode=code;
return
SetBuffer(previous);
}
private void ResetTable() {
nextCode=258;
codeLength=9;
for(int index=256;
index<table.
Length;
index++) {
table[index]=null;
}
}
private int SetBuffer(byte[] data) {
Buffer=data;
return
data.Length;
}
private void AddEntry(byte[] prefix,byte value) {
byte[] sequence=Append(prefix,value);
AddSequence(sequence);
}
private void AddSequence(byte[] sequence) {
// Once the 8192 slots are full, further entries are dropped and the width stays the same.
if(nextCode>=table.Length)
return;
table[nextCode++]=sequence;
// EarlyChange shifts the width switch earlier. With 1, adding entry 510 makes nextCode 511, the
// threshold becomes 512, and codes become 10 bits. With 0, the switch waits until nextCode reaches
// 512.
int threshold=nextCode
+
earlyChange;
switch(threshold) {
case 512:
codeLength=10;
break;
case 1024:
codeLength=11;
break;
case 2048:
codeLength=12;
break;
}
}
private byte[] Append(byte[]
prefix,byte value) {
int length=prefix.Length
,newLength=length+1;
byte[] result=new
byte[newLength];
System.Array.Copy(prefix,0,result,0,length);
result[length]=value;
return result;
}
/// <summary>
/// Pulls input bytes until enough bits are pending, then takes the top codeLength of them. If the
/// input ends part-way through a code, it returns -1 and the partial bits are discarded.
/// </summary>
private int ReadCode() {
int value;
while(bitCount<codeLength) {
if((value=input.ReadByte())==-1)
return -1;
bitBuffer=(bitBuffer<<8)|(value&255);
bitCount+=8;
}
int code=(bitBuffer>>(bitCount-
codeLength))&
((1<<codeLength)-
1);
bitCount-=codeLength;
return code;
}
}
