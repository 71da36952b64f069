/// <summary>
/// The strength of a document's encryption: none, RC4 with a 40-bit or 128-bit key, or AES with a
/// 128-bit or 256-bit key.
/// </summary>
internal enum EncryptionLevel
{
	None,
	Rc4_40Bit,
	Rc4_128Bit,
	Aes_128Bit,
	Aes_256Bit
}
