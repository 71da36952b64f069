/// <summary>
/// PDF-style run-length coding. A length byte of 0 to 127 copies that many plus one literal bytes.
/// A byte of 129 to 255 repeats the next byte 257 minus that many times, so five x's become 252
/// followed by x. The byte 128 ends the data.
/// </summary>
class RunLengthCodec
{
private const byte EndMarker=128;
public static byte[] EncodeRunLength(byte[] data) {
int pos=0,start=0,length=0;
byte current=0;
System.IO.MemoryStream
output=new
System.IO.MemoryStream();
while(pos<data.Length)
{
start=pos;
current=data[pos++];
length=1;
if(pos<data.Length&&data[pos]==current) {
while(pos<data.Length&&
current==data[pos]) {
pos++;
length++;
if(length==
128)
break;
}
output.WriteByte((byte)
(257-length));
output.WriteByte(current);
continue;
}
// A literal run stops just before a repeated pair so that the pair can be coded as a run. For
// "ABCC" it steps back to write 1,"AB", and then 255,"C".
while(pos<
data.Length &&
current!=data[pos]) {
length++;
current=data[pos++];
if(pos<
data.Length &&
data[pos]==current) {
length--;
pos--;
break;
}
if(length==128)
break;
}
output.WriteByte((byte)
(length-1));
output.Write(data,
start,
length);
}
output.WriteByte(EndMarker);
return
output.ToArray();
}
public static byte[] DecodeRunLength(byte[] data) {
int pos=0;
byte length=0;
int count;
System.IO.MemoryStream
output=new
System.IO.MemoryStream();
while(length!=EndMarker&&
pos<
data.Length) {
length=data[pos];
if(length<128) {
// A literal that reaches the last byte, or goes past the end of the data, is clamped to whatever
// bytes remain, and decoding stops there.
if(pos+
1+length+
1>=
data.Length) {
int remaining=data.Length-
pos-
1;
if(remaining>0)
output.Write(
data,pos+
1,
remaining);
length=EndMarker;
}
else {
output.Write(data,pos+
1,
length+
1);
pos+=length+
2;
}
}
if(length>
128) {
// A run byte with no value byte after it ends decoding.
if(pos+1>=data.Length)
break;
count=257-length;
byte value=data[pos+
1];
for(int index=0;index<count;index++)
output.WriteByte(value);
pos+=2;
}
}
return
output.ToArray();
}
}
