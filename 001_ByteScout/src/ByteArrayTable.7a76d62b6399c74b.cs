/// <summary>
/// A Hashtable pre-filled with the 256 one-byte sequences mapped to their own byte values. Every
/// key, whether stored or looked up, is wrapped in ByteArrayKey.
/// </summary>
class ByteArrayTable :
System.Collections.Hashtable
{
public ByteArrayTable() {
for(int code=0;code<256;
code++)
Add(new
byte[]{(byte)code},
code);
}
public override void Add(object key,object
value) {
base.Add(new
ByteArrayKey((byte[])key),value);
}
public int this[byte[] sequence]
{
// A missing sequence yields null from the base table, and unboxing null to int throws, so only
// sequences known to be present should be looked up.
get=> (int)base[new ByteArrayKey(sequence)];
}
public bool ContainsSequence(byte[] sequence) {
return
ContainsKey(new
ByteArrayKey(sequence));
}
}
