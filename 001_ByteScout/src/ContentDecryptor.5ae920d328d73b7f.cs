class ContentDecryptor
{
public static byte[] DecryptData(byte[] data,byte[] key) {
try {
StreamCipher cipher=new StreamCipher();
cipher.assg(key);
cipher.assj(data);
return cipher.assq(0).atbg(true);
}
catch(CipherException){}
return null;
}
}
