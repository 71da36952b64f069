/// <summary>
/// Picks one of three conversions. convertDirectly takes precedence and returns CMYK samples.
/// Otherwise convertRaw returns indexed samples. Only when both are false is the image decoded and
/// saved as BMP bytes.
/// </summary>
class ImageBytesConverter
{
public static byte[] ImageToBytes(byte[] data,bool convertDirectly,bool convertRaw) {
ChannelBuffer channels=null;
System.Drawing.Image image=null;
if(!convertDirectly){
if(!convertRaw){
ImageCodec.DecodeImage(data, out channels,
out image);
}else
return ImageCodec.ReadIndexedSamples(data);
}
else
return ImageCodec.ReadCmykSamples(data);
System.IO.MemoryStream
output=new
System.IO.MemoryStream();
image.Save(output,
System.Drawing.Imaging.ImageFormat.Bmp);
return output.ToArray();
}
}
