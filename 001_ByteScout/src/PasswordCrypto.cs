/// <summary>
/// Decrypts and encrypts password-protected package data in two schemes, chosen by
/// container.IsAgile. The non-agile path derives an AES key from the password and salt with a
/// fixed-count hash loop. It checks that key against the stored encrypted verifier and verifier
/// hash, then decrypts the whole payload in ECB mode. The agile path hashes the password with a
/// stored iteration count and mixes the result with fixed block keys to check the verifier and
/// unwrap a stored key. It then decrypts the payload in 4096-byte segments, each with its own IV.
/// Both encryption methods zero-fill data to whole 16-byte blocks and prefix the original length as
/// 8 bytes, and both decryptors trim their output back to package.TotalSize.
/// </summary>
internal class PasswordCrypto
{
	/// <summary>
	/// Appended to the password hash by BuildKey to form the key for the verifier input kept in the
	/// record's Nonce.
	/// </summary>
	private static readonly byte[] VerifierHashInputBlockKey;

	/// <summary>
	/// Appended to the password hash by BuildKey to form the key for the verifier hash kept in the
	/// record's Payload.
	/// </summary>
	private static readonly byte[] VerifierHashValueBlockKey;

	/// <summary>
	/// Appended to the password hash by BuildKey to form the key for the key value kept in the
	/// record's Scratch.
	/// </summary>
	private static readonly byte[] EncryptedKeyValueBlockKey;

	internal static byte[] DecryptPackage(string password, EncryptedContainer container, SignatureBlock package)
	{
		// Both decryption paths refuse the container when this flag is set, before any key work is
		// done.
		if (container.FileIdentity.isFlag16)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(ResourceStrings.DecodeString("", 63258));
		}
		// Agile containers go straight to DecryptWithPassword, which repeats the flag check
		// itself.
		if (container.IsAgile)
		{
			return DecryptWithPassword(password, container, package);
		}
		Flag2Set hashKind = container.EncryptionInfo.State;
		// EncryptionInfo.Length is the key size in bits, so 128 gives a 16-byte key.
		int keyBits = (int)container.EncryptionInfo.Length;
		byte[] salt = container.EncryptionData.Salt;
		byte[] encryptedVerifier = container.EncryptionData.Nonce;
		int verifierHashSize = (int)container.EncryptionData.Timestamp;
		byte[] encryptedVerifierHash = container.EncryptionData.Payload;
		byte[] key = DeriveKey(password, salt, keyBits, verifierHashSize, hashKind);
		if (key == null)
		{
			return null;
		}
		// A wrong password yields a key whose decrypted verifier does not hash to the decrypted
		// verifier hash, and this is reported as InvalidPasswordException instead of returning
		// unreadable data.
		if (!VerifyPassword(key, keyBits, encryptedVerifier, encryptedVerifierHash, hashKind))
		{
			throw new Bytescout.Spreadsheet.InvalidPasswordException(ResourceStrings.DecodeString("", 59011));
		}
		byte[] decrypted = AesDecrypt(package.Payload, keyBits, key);
		byte[] result = decrypted;
		long totalSize = (long)package.TotalSize;
		// Encryption zero-filled the data to whole 16-byte blocks, so the decrypted array can be
		// longer than TotalSize; 100 original bytes come back as 112 and are cut back to 100.
		if (decrypted.Length > totalSize)
		{
			result = new byte[totalSize];
			System.Array.Copy(decrypted, result, result.Length);
		}
		return result;
	}

	internal static void EncryptWithPassword(byte[] data, string password, ref EncryptedContainer container, out SignatureBlock package)
	{
		RecordBlock record = new RecordBlock(Level3.RsaAes);
		System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged();
		record.Tag = 16u;
		// The salt is the SHA-1 of a fresh random IV, so it is 20 bytes, and Timestamp records 20
		// as the verifier hash size.
		byte[] salt = CryptoHelper.ComputeSha1(rijndaelManaged.IV);
		record.Salt = salt;
		record.Timestamp = (uint)salt.Length;
		// With verifierHashSize 20 and a 128-bit key, 20 > 16, so ExpandKey returns only its first
		// hash and DeriveKey keeps the first 16 bytes of it.
		byte[] key = DeriveKey(password, record.Salt, 128, (int)record.Timestamp, Flag2Set.Sha1);
		CreateVerifier(128, key, record, Flag2Set.Sha1);
		int originalLength = data.Length;
		// AesEncrypt runs with padding off, so its input must be whole 16-byte blocks; 100 bytes
		// leave remainder 4 and are zero-filled to 112.
		int remainder = data.Length % 16;
		if (remainder != 0)
		{
			byte[] padded = new byte[data.Length + 16 - remainder];
			System.Array.Copy(data, padded, data.Length);
			data = padded;
		}
		byte[] encrypted = AesEncrypt(data, 128, key);
		byte[] buffer = new byte[encrypted.Length + 8];
		// The first 8 bytes of the package hold the unpadded length from BitConverter, ahead of
		// the ciphertext, so the zero fill can be dropped on decryption.
		System.Array.Copy(System.BitConverter.GetBytes((long)originalLength), buffer, 8);
		System.Array.Copy(encrypted, 0, buffer, 8, encrypted.Length);
		package = new SignatureBlock(buffer);
		ArchiveEntry entry = new ArchiveEntry(ResourceStrings.DecodeString("", 59079));
		// The header states AES-128, SHA-1 and 128 bits, the same values used for key derivation
		// above; if one side changes without the other, the container describes a key it was not
		// made with.
		entry.Id = new ResourceFlags(36u);
		entry.Kind = Tag2.Aes128;
		entry.State = Flag2Set.Sha1;
		entry.Length = 128u;
		entry.Block = Level3.RsaAes;
		container = new EncryptedContainer(new WordPair(4, 2), entry.Id, entry, record);
	}

	internal static void EncryptWithRandomKey(byte[] data, string password, ref EncryptedContainer container, out SignatureBlock package)
	{
		// Hash kind, key size, salt and iteration count all come from the container passed in, so
		// it must already carry agile encryption settings.
		RecordBlock record = container.EncryptionData;
		Flag2Set hashKind = container.EncryptionInfo.State;
		int keyBits = (int)container.EncryptionInfo.Length;
		byte[] hash = DeriveHashBytes(password, record.Salt, record.MaxEntries, hashKind);
		// With a null block key, DeriveBlockKey returns the salt itself, which then serves as the
		// IV for the verifier ciphers.
		byte[] iv = DeriveBlockKey(hashKind, container.EncryptionInfo.Kind, record.Salt, null, 0);
		// Stores a new encrypted verifier, verifier hash and key value on the record, which
		// VerifyKeyVerifier later checks during DecryptWithPassword.
		GenerateVerifiers(hash, iv, container);
		// Uses the same 16-byte zero fill and 8-byte length prefix as EncryptWithPassword.
		int originalLength = data.Length;
		int remainder = data.Length % 16;
		if (remainder != 0)
		{
			byte[] padded = new byte[data.Length + 16 - remainder];
			System.Array.Copy(data, padded, data.Length);
			data = padded;
		}
		byte[] encrypted = AesEncrypt(data, keyBits, hash);
		byte[] buffer = new byte[encrypted.Length + 8];
		System.Array.Copy(System.BitConverter.GetBytes((long)originalLength), buffer, 8);
		System.Array.Copy(encrypted, 0, buffer, 8, encrypted.Length);
		package = new SignatureBlock(buffer);
	}

	/// <summary>
	/// Hashes the salt with the password, rehashes 50000 times with the loop counter mixed in, and
	/// hashes once more with 0 appended. It then expands the result and cuts it to keyBits/8 bytes.
	/// Encryption and decryption must run exactly these steps, or VerifyPassword fails.
	/// </summary>
	private static byte[] DeriveKey(string password, byte[] salt, int keyBits, int verifierHashSize, Flag2Set hashKind)
	{
		byte[] hash = CryptoHelper.HashWithPassword(salt, password, hashKind);
		for (int n = 0; n < 50000; n++)
		{
			hash = CryptoHelper.HashPrependedInt(n, hash, hashKind);
		}
		hash = CryptoHelper.HashAppendedInt(hash, 0, hashKind);
		byte[] expanded = ExpandKey(hash, keyBits, verifierHashSize, hashKind);
		byte[] key = new byte[keyBits / 8];
		System.Array.Copy(expanded, key, key.Length);
		return key;
	}

	/// <summary>
	/// Runs the same salted hash loop as DeriveKey, but with the caller's iteration count and with
	/// no final step or expansion. It returns the full hash, whose length depends on hashKind; zero
	/// iterations return the first salted hash unchanged.
	/// </summary>
	internal static byte[] DeriveHashBytes(string password, byte[] salt, uint iterations, Flag2Set hashKind)
	{
		byte[] hash = CryptoHelper.HashWithPassword(salt, password, hashKind);
		for (int n = 0; n < iterations; n++)
		{
			hash = CryptoHelper.HashPrependedInt(n, hash, hashKind);
		}
		return hash;
	}

	/// <summary>
	/// Encrypts a fresh random 16-byte IV into Nonce as the verifier. Its hash is zero-filled or
	/// cut to 32 bytes so it spans whole AES blocks, and goes into Payload; a 20-byte SHA-1 gains
	/// 12 zero bytes.
	/// </summary>
	private static void CreateVerifier(int keyBits, byte[] key, RecordBlock record, Flag2Set hashKind)
	{
		byte[] verifier = new System.Security.Cryptography.RijndaelManaged().IV;
		record.Nonce = AesEncrypt(verifier, keyBits, key);
		byte[] verifierHash = CryptoHelper.ComputeHashByKind(verifier, hashKind);
		byte[] padded = new byte[32];
		System.Array.Copy(verifierHash, padded, System.Math.Min(verifierHash.Length, padded.Length));
		record.Payload = AesEncrypt(padded, keyBits, key);
	}

	/// <summary>
	/// Decrypts the verifier and its hash with the candidate key, then compares the hash of the
	/// first 16 verifier bytes with the leading bytes of the decrypted hash. Fill bytes past the
	/// hash length are not compared.
	/// </summary>
	private static bool VerifyPassword(byte[] key, int keyBits, byte[] encryptedVerifier, byte[] encryptedVerifierHash, Flag2Set hashKind)
	{
		byte[] decryptedVerifier = AesDecrypt(encryptedVerifier, keyBits, key);
		byte[] verifier = new byte[16];
		System.Array.Copy(decryptedVerifier, verifier, verifier.Length);
		byte[] verifierHash = AesDecrypt(encryptedVerifierHash, keyBits, key);
		byte[] expectedHash = CryptoHelper.ComputeHashByKind(verifier, hashKind);
		for (int n = 0; n < expectedHash.Length; n++)
		{
			if (verifierHash[n] != expectedHash[n])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Fills a 64-byte buffer with the hash bytes XORed with 54, using plain 54 past the end of the
	/// hash, and hashes it. If verifierHashSize exceeds the key byte count, that one hash is
	/// returned. Otherwise a buffer built the same way with 92 is hashed and appended. For SHA-1
	/// with a 256-bit key, 20 ≤ 32, so 40 bytes come back and DeriveKey keeps 32.
	/// </summary>
	private static byte[] ExpandKey(byte[] hash, int keyBits, int verifierHashSize, Flag2Set hashKind)
	{
		byte[] buffer = new byte[64];
		for (int n = 0; n < buffer.Length; n++)
		{
			buffer[n] = (byte)((n < hash.Length) ? (54 ^ hash[n]) : 54);
		}
		byte[] first = CryptoHelper.ComputeHashByKind(buffer, hashKind);
		if (verifierHashSize > keyBits / 8)
		{
			return first;
		}
		for (int n = 0; n < buffer.Length; n++)
		{
			buffer[n] = (byte)((n < hash.Length) ? (92 ^ hash[n]) : 92);
		}
		byte[] second = CryptoHelper.ComputeHashByKind(buffer, hashKind);
		byte[] result = new byte[first.Length + second.Length];
		System.Array.Copy(first, 0, result, 0, first.Length);
		System.Array.Copy(second, 0, result, first.Length, second.Length);
		return result;
	}

	/// <summary>
	/// Uses ECB with no padding and no IV, so the data must be whole 16-byte blocks and the output
	/// is as long as the input.
	/// </summary>
	internal static byte[] AesDecrypt(byte[] data, int keyBits, byte[] key)
	{
		byte[] result = null;
		System.Security.Cryptography.ICryptoTransform iCryptoTransform = new System.Security.Cryptography.RijndaelManaged
		{
			Mode = System.Security.Cryptography.CipherMode.ECB,
			Padding = System.Security.Cryptography.PaddingMode.None,
			KeySize = keyBits
		}.CreateDecryptor(key, null);
		using (System.IO.MemoryStream stream = new System.IO.MemoryStream(data))
		{
			using (System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(stream, iCryptoTransform, System.Security.Cryptography.CryptoStreamMode.Read))
			{
				result = new byte[data.Length];
				cryptoStream.Read(result, 0, result.Length);
				return result;
			}
		}
	}

	/// <summary>
	/// Mirrors AesDecrypt with ECB and no padding, so callers must first fill the data to a
	/// multiple of 16 bytes.
	/// </summary>
	private static byte[] AesEncrypt(byte[] data, int keyBits, byte[] key)
	{
		System.Security.Cryptography.ICryptoTransform iCryptoTransform = new System.Security.Cryptography.RijndaelManaged
		{
			Mode = System.Security.Cryptography.CipherMode.ECB,
			Padding = System.Security.Cryptography.PaddingMode.None,
			KeySize = keyBits
		}.CreateEncryptor(key, null);
		using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
		{
			using (System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, iCryptoTransform, System.Security.Cryptography.CryptoStreamMode.Write))
			{
				cryptoStream.Write(data, 0, data.Length);
				cryptoStream.FlushFinalBlock();
			}
			return memoryStream.ToArray();
		}
	}

	/// <summary>
	/// Derives the password hash and verifies it. It then unwraps the stored key value from
	/// record.Scratch with the salt as IV, keeps the first keyBits/8 bytes as the data key, and
	/// decrypts the payload segment by segment.
	/// </summary>
	internal static byte[] DecryptWithPassword(string password, EncryptedContainer container, SignatureBlock package)
	{
		if (container.FileIdentity.isFlag16)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(ResourceStrings.DecodeString("", 60736));
		}
		Tag2 cipherKind = container.EncryptionInfo.Kind;
		Flag2Set hashKind = container.EncryptionInfo.State;
		int keyBits = (int)container.EncryptionInfo.Length;
		RecordBlock record = container.EncryptionData;
		byte[] hash = DeriveHashBytes(password, record.Salt, record.MaxEntries, hashKind);
		byte[] iv = DeriveBlockKey(hashKind, cipherKind, record.Salt, null, 0);
		if (!VerifyKeyVerifier(hash, iv, container))
		{
			throw new Bytescout.Spreadsheet.InvalidPasswordException(ResourceStrings.DecodeString("", 59995));
		}
		// Padding is off, so Scratch must be whole blocks; the unwrapped value may be longer than
		// the key and is cut below.
		byte[] source = new System.Security.Cryptography.RijndaelManaged
		{
			Mode = container.EncryptionInfo.Mode,
			Padding = System.Security.Cryptography.PaddingMode.None
		}.CreateDecryptor(BuildKey(hash, EncryptedKeyValueBlockKey, hashKind, cipherKind, 0), iv).TransformFinalBlock(record.Scratch, 0, record.Scratch.Length);
		byte[] key = new byte[keyBits / 8];
		System.Array.Copy(source, key, key.Length);
		byte[] decrypted = DecryptChunked(package.Payload, container, keyBits, key);
		byte[] result = decrypted;
		long totalSize = (long)package.TotalSize;
		if (decrypted.Length > totalSize)
		{
			result = new byte[totalSize];
			System.Array.Copy(decrypted, result, result.Length);
		}
		return result;
	}

	/// <summary>
	/// Decrypts Nonce, keeps as many bytes as the salt is long and hashes them, then decrypts
	/// Payload and compares its leading bytes with that hash. Each ciphertext uses a key built from
	/// the password hash and a different fixed block key, so swapping the block keys makes every
	/// password fail.
	/// </summary>
	internal static bool VerifyKeyVerifier(byte[] hash, byte[] iv, EncryptedContainer container)
	{
		RecordBlock record = container.EncryptionData;
		Tag2 cipherKind = container.EncryptionInfo.Kind;
		Flag2Set hashKind = container.EncryptionInfo.State;
		System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged();
		rijndaelManaged.Mode = container.EncryptionInfo.Mode;
		rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.None;
		byte[] verifierInput = rijndaelManaged.CreateDecryptor(BuildKey(hash, VerifierHashInputBlockKey, hashKind, cipherKind, 0), iv).TransformFinalBlock(record.Nonce, 0, record.Nonce.Length);
		byte[] buffer = new byte[record.Salt.Length];
		System.Array.Copy(verifierInput, buffer, buffer.Length);
		byte[] expectedHash = CryptoHelper.ComputeHashByKind(buffer, hashKind);
		byte[] verifierHash = rijndaelManaged.CreateDecryptor(BuildKey(hash, VerifierHashValueBlockKey, hashKind, cipherKind, 0), iv).TransformFinalBlock(record.Payload, 0, record.Payload.Length);
		buffer = new byte[expectedHash.Length];
		// The decrypted hash can carry block fill past the hash length or be shorter than it, so
		// only the overlapping bytes are copied and compared.
		System.Array.Copy(verifierHash, buffer, System.Math.Min(verifierHash.Length, buffer.Length));
		for (int n = 0; n < System.Math.Min(verifierHash.Length, buffer.Length); n++)
		{
			if (expectedHash[n] != buffer[n])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Stores on the record a random verifier of record.Tag bytes, that verifier's hash and a
	/// random key value of keyBits/8 bytes. Each is encrypted under its own block key and the given
	/// IV. Padding is off, so each input must be whole AES blocks.
	/// </summary>
	internal static void GenerateVerifiers(byte[] hash, byte[] iv, EncryptedContainer container)
	{
		RecordBlock record = container.EncryptionData;
		Tag2 cipherKind = container.EncryptionInfo.Kind;
		Flag2Set hashKind = container.EncryptionInfo.State;
		byte[] verifier = new byte[(int)record.Tag];
		System.Security.Cryptography.RNGCryptoServiceProvider rNGCryptoServiceProvider = new System.Security.Cryptography.RNGCryptoServiceProvider();
		rNGCryptoServiceProvider.GetBytes(verifier);
		System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged
		{
			Mode = container.EncryptionInfo.Mode,
			Padding = System.Security.Cryptography.PaddingMode.None
		};
		byte[] encryptedVerifier = rijndaelManaged.CreateEncryptor(BuildKey(hash, VerifierHashInputBlockKey, hashKind, cipherKind, 0), iv).TransformFinalBlock(verifier, 0, verifier.Length);
		byte[] verifierHash = CryptoHelper.ComputeHashByKind(verifier, hashKind);
		byte[] encryptedVerifierHash = rijndaelManaged.CreateEncryptor(BuildKey(hash, VerifierHashValueBlockKey, hashKind, cipherKind, 0), iv).TransformFinalBlock(verifierHash, 0, verifierHash.Length);
		byte[] keyValue = new byte[(int)(container.EncryptionInfo.Length / 8u)];
		rNGCryptoServiceProvider.GetBytes(keyValue);
		byte[] encryptedKeyValue = rijndaelManaged.CreateEncryptor(BuildKey(hash, EncryptedKeyValueBlockKey, hashKind, cipherKind, 0), iv).TransformFinalBlock(keyValue, 0, keyValue.Length);
		record.Nonce = encryptedVerifier;
		record.Payload = encryptedVerifierHash;
		record.Scratch = encryptedKeyValue;
	}

	/// <summary>
	/// Decrypts in 4096-byte segments. Each segment's IV is a hash of EncryptionInfo.Scratch and
	/// the segment index, fitted to Slot bytes, or to the cipher key size when Slot is 0. For 8208
	/// bytes there are segments 0, 1 and 2 at offsets 0, 4096 and 8192, and the last is 16 bytes
	/// long.
	/// </summary>
	internal static byte[] DecryptChunked(byte[] data, EncryptedContainer container, int keyBits, byte[] key)
	{
		byte[] result = new byte[data.Length];
		System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged();
		rijndaelManaged.Mode = container.EncryptionInfo.Mode;
		rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.None;
		rijndaelManaged.KeySize = keyBits;
		byte[] blockIndex = new byte[4];
		for (int offset = 0; offset < data.Length; offset += 4096)
		{
			byte[] chunk;
			if (offset + 4096 < data.Length)
			{
				chunk = new byte[4096];
			}
			else
			{
				chunk = new byte[data.Length - offset];
			}
			// BitConverter writes the segment index in machine byte order into the reused 4-byte
			// array.
			System.BitConverter.GetBytes(offset / 4096).CopyTo(blockIndex, 0);
			byte[] iv = DeriveBlockKey(container.EncryptionInfo.State, container.EncryptionInfo.Kind, container.EncryptionInfo.Scratch, blockIndex, container.EncryptionInfo.Slot);
			chunk = rijndaelManaged.CreateDecryptor(key, iv).TransformFinalBlock(data, offset, chunk.Length);
			System.Array.Copy(chunk, 0, result, offset, chunk.Length);
		}
		return result;
	}

	/// <summary>
	/// Hashes the password hash followed by a block key, then fits the result to the cipher's key
	/// size; size 0 means use KeyByteCount.
	/// </summary>
	private static byte[] BuildKey(byte[] hash, byte[] blockKey, Flag2Set hashKind, Tag2 cipherKind, int size)
	{
		byte[] key = CryptoHelper.HashConcatenated(hash, blockKey, hashKind);
		return FitKey(cipherKind, key, size);
	}

	/// <summary>
	/// Without a block key, returns the salt unchanged for use as a plain IV. With one, hashes the
	/// salt plus the block key and fits the result to size.
	/// </summary>
	private static byte[] DeriveBlockKey(Flag2Set hashKind, Tag2 cipherKind, byte[] salt, byte[] blockKey, int size)
	{
		if (blockKey != null)
		{
			byte[] key = CryptoHelper.HashConcatenated(salt, blockKey, hashKind);
			return FitKey(cipherKind, key, size);
		}
		return salt;
	}

	/// <summary>
	/// Copies as much of source as fits and fills any remaining bytes with 54; a 20-byte hash for
	/// Aes256 gives 32 bytes with the last 12 set to 54, while a longer source is simply cut.
	/// </summary>
	private static byte[] FitKey(Tag2 cipherKind, byte[] source, int size)
	{
		byte[] result;
		if (size != 0)
		{
			result = new byte[size];
		}
		else
		{
			result = new byte[KeyByteCount(cipherKind)];
		}
		System.Array.Copy(source, result, System.Math.Min(result.Length, source.Length));
		for (int n = source.Length; n < result.Length; n++)
		{
			result[n] = 54;
		}
		return result;
	}

	/// <summary>
	/// Accepts only the three AES kinds; any other cipher kind throws
	/// SpreadsheetProtectionException.
	/// </summary>
	private static int KeyByteCount(Tag2 cipherKind)
	{
		switch (cipherKind)
		{
		case Tag2.Aes128:
			return 16;
		case Tag2.Aes192:
			return 24;
		case Tag2.Aes256:
			return 32;
		default:
			throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(ResourceStrings.DecodeString("", 62262));
		}
	}

	/// <summary>
	/// Sets the three fixed block keys once, before any method runs; BuildKey applies each one to a
	/// different protected value.
	/// </summary>
	static PasswordCrypto()
	{
		VerifierHashInputBlockKey = new byte[8] { 0xFE, 0xA7, 0xD2, 0x76, 0x3B, 0x4B, 0x9E, 0x79 };
		VerifierHashValueBlockKey = new byte[8] { 0xD7, 0xAA, 0x0F, 0x6D, 0x30, 0x61, 0x34, 0x4E };
		EncryptedKeyValueBlockKey = new byte[8] { 0x14, 0x6E, 0x0B, 0xE7, 0xAB, 0xAC, 0xD0, 0xD6 };
	}
}
