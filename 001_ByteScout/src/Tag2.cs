/// <summary>
/// CryptoAPI algorithm ids of the ciphers an encrypted workbook names (ALG_ID, e.g. 0x6801 is RC4).
/// </summary>
internal enum Tag2
{
	Option0 = 0,
	Rc4 = 0x6801,
	Aes128 = 0x660E,
	Aes192 = 0x660F,
	Aes256 = 0x6610
}
