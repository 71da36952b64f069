/// <summary>
/// Always decodes the source as LZW using the given EarlyChange. It stacks a PngPredictorStream on
/// top unless Predictor is 1. Read and ReadByte just forward to whichever stream is outermost.
/// </summary>
class DecodeFilterStream : ReadOnlyStreamBase
{
private System.IO.Stream inner;
internal
DecodeFilterStream(System.IO.Stream
source,PredictorParams predictorParams,LzwDecodeParams lzwParams) {
inner=new
LzwDecodeStream(source,lzwParams.EarlyChange);
if(predictorParams.Predictor==1)
return;
inner=new
PngPredictorStream(inner,predictorParams);
}
public override int Read(byte[] buffer,int
offset,int count) {
return
inner.Read(buffer,offset,count);
}
public override int ReadByte() {
return
inner.ReadByte();
}
}
