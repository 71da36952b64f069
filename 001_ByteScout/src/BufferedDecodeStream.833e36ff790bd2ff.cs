/// <summary>
/// Adapts a block-at-a-time decoder into a readable stream. Subclasses implement DecodeNext to put
/// a block in Buffer and return its length. Read and ReadByte hand out bytes from that block and
/// ask for the next block only once readPosition has reached dataLength.
/// </summary>
abstract class BufferedDecodeStream : ReadOnlyStreamBase
{
protected byte[] Buffer;
private int readPosition;
private int dataLength;
protected abstract int DecodeNext();
protected BufferedDecodeStream(){
readPosition=0;
dataLength=0;
}
public override int Read(byte[] buffer,int offset,int count) {
int total=0;
while(total<count){
if(IsBufferEmpty()&&!FillBuffer())
return total;
int available=dataLength-
readPosition;
total+=available;
// After adding the block, total is at most count, so the whole remaining block fits and the loop
// moves on to the next block.
if(total<=
count){
System.Array.Copy(Buffer,
readPosition,buffer,offset,available);
readPosition=dataLength;
offset+=available;
continue;
}
// Only part of the block fits. For example, count 10 with 6 bytes already copied and 8 available
// makes total 14, so part is 8-14+10=4 and the other 4 bytes stay for the next call.
int part=available-total+count;
System.Array.Copy(Buffer,
readPosition,buffer,offset,part);
total=count;
readPosition+=part;
}
return total;
}
public override int ReadByte() {
if(IsBufferEmpty()&&!FillBuffer())
return -1;
return Buffer[readPosition++];
}
private bool FillBuffer(){
int decoded=DecodeNext();
dataLength=decoded;
// Any result of zero or less counts as end of data, including the -1 that PngPredictorStream
// returns, and it leaves the buffer empty.
if(decoded>0){
readPosition=0;
return true;
}
readPosition=0;
dataLength=0;
return false;
}
private bool IsBufferEmpty() {
return readPosition ==
dataLength;
}
}
