/// <summary>
/// Reverses TIFF or PNG row prediction over an input stream, one row per DecodeNext. Each call
/// swaps Buffer and previousRow, so the row the reader just consumed becomes the reference for Up,
/// Average and Paeth. The end of input is reported as -1.
/// </summary>
class PngPredictorStream : BufferedDecodeStream
{
private System.IO.Stream input;
private byte[] previousRow;
private int columns;
private int colors;
private int bitsPerComponent;
private int bytesPerPixel;
private int predictor;
private const byte PredictorNone=1;
private const byte PredictorTiff=2;
private const byte PredictorPngNone=10;
private const byte PredictorPngSub=11;
private const byte PredictorPngUp=12;
private const byte PredictorPngAverage=13;
private const byte PredictorPngPaeth=14;
private const byte PredictorPngOptimum=15;
internal PngPredictorStream(System.IO.Stream source,PredictorParams parameters) {
input=source;
SetPredictor(parameters.Predictor);
SetBitsPerComponent(parameters.BitsPerComponent);
SetColors(parameters.Colors);
columns=parameters.Columns;
// Pixel stride in whole bytes, at least 1. For example, 3 colors at 8 bits give 3, and 1 color at
// 1 bit gives 1. A row of 10 columns at 3 colors and 8 bits is 30 bytes.
bytesPerPixel=System.Math.
Max(1,BitsToBytes(colors*bitsPerComponent));
int
rowLength=BitsToBytes(columns*colors*bitsPerComponent);
previousRow=new
byte[rowLength];Buffer=new
byte[rowLength];
}
protected override int DecodeNext() {
// Buffer is swapped in only once the reader has emptied it, so its contents are intact when they
// become previousRow.
byte[] swap=previousRow;
previousRow=Buffer;
Buffer=swap;
if(predictor==PredictorNone){
int read=ReadRow();
if(read<=
0)
return -1;
return
read;
}
if(predictor==PredictorTiff){
int read=ReadRow();
if(read<=
0)
return -1;
// The TIFF difference is undone only for 8-bit components. With 3 colors, byte 5 adds byte 2.
// Other depths are returned as read.
if(bitsPerComponent==8)
for(int index=0;index<
read;index++) {
int left=index-colors;
if(left>=
0)
Buffer[index]+=
Buffer[left];
}
return
read;
}
if(predictor<PredictorPngNone||predictor>PredictorPngOptimum)
return -1;
int filter=input.ReadByte();
if(filter<0)
return -1;
// The row's filter byte is mapped onto the constants: 0 is None, 1 Sub, 2 Up, 3 Average, 4 Paeth.
// Other values match none of these, and the row passes through unchanged.
filter+=PredictorPngNone;
int length=ReadRow()
;
if(length<=0)
return
-1;
for(int pos=0;pos<
length;pos++){
if(filter==
PredictorPngNone)
break;
if(filter==
PredictorPngSub) {
// The first bytesPerPixel bytes have no left neighbour and stay as read.
if(pos-bytesPerPixel<
0)continue;
Buffer[pos]+=
Buffer[pos-
bytesPerPixel];
continue;
}
if(filter==
PredictorPngUp) {
// On the first row previousRow is still all zeros, so Up adds nothing.
Buffer[pos]+=
previousRow[pos];
continue;
}
if(filter==
PredictorPngAverage) {
int
left=0,above=0;
if(pos-
bytesPerPixel>=
0)
left=
Buffer[pos-bytesPerPixel]&
255;
if(previousRow!=null)
above=
previousRow[pos]&255;
// The average is rounded down. For example, left 200 and above 101 give 150.
byte average=(byte)
(left+above>>
1&255);
Buffer[pos]+=average;
continue;
}
if(filter!=
PredictorPngPaeth)
continue;
int
a=0,b=0,c=0;
if(pos-bytesPerPixel>=0
)
a=
Buffer[pos-bytesPerPixel]&
255;
if(previousRow!=null)
b=
previousRow[pos]&255;
if(pos-
bytesPerPixel>=0&&
previousRow!=
null)
c=
previousRow[pos-
bytesPerPixel]&
255;
// Paeth picks whichever of left, above and upper-left is closest to a+b-c, with ties going to a,
// then b. For example, a=10, b=20, c=5 give 25, distances 15, 5 and 20, and so b.
int
estimate=
a+b-
c;
int
distA=
System.
Math.
Abs(estimate-
a);
int
distB=
System.
Math.
Abs(estimate-
b);
int
distC=
System.
Math.
Abs(estimate-
c);
int
chosen=
distA<=distB&&
distA<=distC
?
a:
distB<=distC
?
b:
c;
Buffer[pos]+=
(byte)
(chosen&255);
}
return
length;
}
/// <summary>
/// Fills Buffer across short reads. The last row can come back shorter if the input ends.
/// </summary>
private int ReadRow() {
int total=0;
while(total<Buffer.Length){
int read=input.Read(Buffer,total,
Buffer.Length-total);
if(read<=0)
break;
total+=read;
}
return
total;
}
private void SetPredictor(int value) {
if(value==PredictorNone||value==PredictorTiff||
(value>=PredictorPngNone&&value<=PredictorPngOptimum)){
predictor=value;
return;
}
// Any predictor value that is not supported falls back to plain rows.
predictor=PredictorNone;
}
private void
SetBitsPerComponent(int value) {
bitsPerComponent=value;
}
private void
SetColors(int value) {
if(value>=1&&value<=4){
colors=value;
return;
}
// Color counts outside 1 to 4 become 1.
colors=PredictorNone;
}
private static int BitsToBytes(int bits) {
int bytes=bits/8;
if(bits%8>
0)
bytes++;
return
bytes;
}
}
