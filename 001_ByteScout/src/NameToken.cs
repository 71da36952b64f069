/// <summary>
/// The attribute names of the XML encryption descriptor of an agile-encrypted Office file
/// (keyData, dataIntegrity and encryptedKey elements). The member names are the attribute names
/// as written in the XML, so ToString gives the name to write and a name read can be looked up.
/// </summary>
internal enum NameToken
{
	saltSize,
	blockSize,
	keyBits,
	hashSize,
	cipherAlgorithm,
	cipherChaining,
	hashAlgorithm,
	saltValue,
	encryptedHmacKey,
	encryptedHmacValue,
	spinCount,
	encryptedVerifierHashInput,
	encryptedVerifierHashValue,
	encryptedKeyValue,
	uri
}
