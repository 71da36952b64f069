/// <summary>
/// Reads the whole LZW and predictor pipeline through 4096-byte chunks into a MemoryStream until
/// Read returns 0. The returned stream's position is left at its end.
/// </summary>
static class FilterDecoder
{
public static System.IO.MemoryStream DecodeFully(System.IO.Stream input,
PdfDictionary parameters) {
System.IO.MemoryStream result=new
System.IO.MemoryStream();
DecodeFilterStream decoder=new DecodeFilterStream(input,new
PredictorParams(parameters),new LzwDecodeParams(parameters));
byte[] chunk=new byte[4096];
int read;
while((read=decoder.Read(chunk,0,
chunk.Length))>0){
result.Write(chunk,0,read);
}
return result;
}
}
