/// <summary>
/// CryptoAPI algorithm ids of the hashes an encrypted workbook names (ALG_ID, e.g. 0x8004 is SHA-1).
/// </summary>
internal enum Flag2Set
{
	Option0,
	Sha1 = 0x8004,
	Sha256 = 0x8008,
	Sha512 = 0x8010
}
