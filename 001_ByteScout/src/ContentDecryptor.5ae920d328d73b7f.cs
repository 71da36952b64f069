/// <summary>
/// Passes key as globals and data as page data to a Jbig2Decoder and returns the data of page 0. A
/// Jbig2Exception gives null instead.
/// </summary>
class ContentDecryptor
{
public static byte[] DecryptData(byte[] data,byte[] key) {
try {
Jbig2Decoder cipher=new Jbig2Decoder();
cipher.AddGlobals(key);
cipher.AddData(data);
return cipher.GetPageData(0, true);
}
catch(Jbig2Exception){}
return null;
}
}
