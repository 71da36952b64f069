class ContentDecryptor
{
public static byte[] DecryptData(byte[] data,byte[] key) {
try {
JBig2Decoder.NETStandard.JBIG2StreamDecoder cipher=new JBig2Decoder.NETStandard.JBIG2StreamDecoder();
cipher.SetGlobalData(key);
cipher.DecodeJBIG2(data, out int width, out int height);
return cipher.GetPageAsJBIG2Bitmap(0).GetData(true);
}
catch(System.Exception){}
return null;
}
}
