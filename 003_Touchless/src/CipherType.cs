/// <summary>
/// Encryption of a written document: none, RC4 with a 40- or 128-bit key (revisions 2 and 3),
/// AES with a 128-bit key (revision 4) or a 256-bit key (revision 5).
/// </summary>
internal enum CipherType
{
	None,
	RC4Bits40,
	RC4Bits128,
	Aes128,
	Aes256
}
