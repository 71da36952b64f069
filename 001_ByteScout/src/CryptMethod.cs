/// <summary>
/// The cipher a PDF crypt filter uses (its /CFM entry): none (Identity), RC4, AES-128 (AESV2) or
/// AES-256 (AESV3).
/// </summary>
internal enum CryptMethod
{
	None,
	Rc4,
	AesV2,
	AesV3
}
