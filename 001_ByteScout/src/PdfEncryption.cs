/*
 * Implements the password-based PDF encryption scheme. It reads encryption settings from a parsed
 * dictionary, checks passwords, derives a document key and per-object keys, and passes bytes
 * through RC4 or AES ciphers. Revisions below 5 use an MD5/RC4 path, revision 5 uses salted
 * SHA-256 with AES-256 key wrapping, and revision 6 uses an iterated multi-hash loop. To read a
 * file, call the constructor, then TryAuthenticate, then ComputeFileKey, then ComputeObjectKey
 * before each transform call. To write a file, set the properties, call SetFileId and
 * GenerateEncryptionValues, then call ComputeObjectKey for each object. The cached ciphers and
 * objectKey are state shared by the key and transform methods.
 */
using Org.BouncyCastle.Math;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal class PdfEncryption
{
	/// <summary>
	/// Bytes placed after a short password in PadPassword and matched against the tail of a
	/// decrypted owner entry in GetPaddingStart.
	/// </summary>
	private static readonly byte[] PasswordPadding = new byte[] { };

	/// <summary>
	/// Bytes of the first trailer ID entry, mixed into the RC4 file key and the user hash; a fresh
	/// 16-byte array when the ID is absent.
	/// </summary>
	private byte[] fileId;

	/// <summary>
	/// When true, the MD5 sequences skip fileId and finish hashing at an earlier step.
	/// </summary>
	private bool fileIdMissing;

	private int version;

	private int keyLength;

	/// <summary>
	/// Chooses the algorithm family: below 5 is MD5/RC4, 6 is the iterated hash, and any other
	/// value of 5 or more takes the SHA-256 path.
	/// </summary>
	private int revision;

	private int permissions;

	/// <summary>
	/// Owner entry: 32 bytes below revision 5. From revision 5 it is 48 bytes: a 32-byte hash, a
	/// validation salt at 32..39 and a key salt at 40..47.
	/// </summary>
	private byte[] ownerHash;

	/// <summary>
	/// User entry, with the same size and layout rules as ownerHash.
	/// </summary>
	private byte[] userHash;

	private bool encryptMetadata = true;

	private CryptMethod streamMethod = CryptMethod.Rc4;

	private CryptMethod stringMethod = CryptMethod.Rc4;

	private string userPassword = "";

	private string ownerPassword = "";

	/// <summary>
	/// Document-wide key, set by ComputeFileKey or GenerateEncryptionValues; it must exist before
	/// ComputeObjectKey or CreatePerms runs.
	/// </summary>
	private byte[] fileKey;

	/// <summary>
	/// Key used by the transform methods; from revision 5 it is the same array as fileKey.
	/// </summary>
	private byte[] objectKey;

	/// <summary>
	/// Starts at -1 so the first ComputeObjectKey call always derives a key.
	/// </summary>
	private int currentObjectNumber = -1;

	/// <summary>
	/// Owner-wrapped copy of the 32-byte file key, used from revision 5.
	/// </summary>
	private byte[] ownerKey;

	/// <summary>
	/// User-wrapped copy of the 32-byte file key, used from revision 5.
	/// </summary>
	private byte[] userKey;

	/// <summary>
	/// 16-byte AES-encrypted permissions block used from revision 5.
	/// </summary>
	private byte[] perms;

	/// <summary>
	/// Created once and rekeyed on later calls by GetRc4Cipher; GetAesCipher does the same for
	/// aesCipher.
	/// </summary>
	private Rc4Cipher2 rc4Cipher;

	private AesCipher aesCipher;

	public string UserPassword
	{
		get
		{
			return userPassword;
		}
		set
		{
			userPassword = value;
		}
	}

	public string OwnerPassword
	{
		get
		{
			return ownerPassword;
		}
		set
		{
			ownerPassword = value;
		}
	}

	public int Permissions
	{
		get
		{
			return permissions;
		}
		set
		{
			permissions = value;
		}
	}

	public int Revision
	{
		get
		{
			return revision;
		}
		set
		{
			revision = value;
		}
	}

	public int KeyLength
	{
		get
		{
			return keyLength;
		}
		set
		{
			keyLength = value;
		}
	}

	public int Version
	{
		get
		{
			return version;
		}
		set
		{
			version = value;
		}
	}

	public bool EncryptMetadata
	{
		get
		{
			return encryptMetadata;
		}
		set
		{
			encryptMetadata = value;
		}
	}

	public PdfEncryption()
	{
	}

	/// <summary>
	/// Order matters here. Revision is read before the key length because 256 bits is accepted only
	/// for revisions 5 and 6. It is also read before the hashes because ReadHashString picks the
	/// required length (48 or 32) from it.
	/// </summary>
	public PdfEncryption(PdfDictionary2 dictionary, PdfArray ids)
	{
		if (dictionary == null)
		{
			throw new LoadException();
		}
		ReadFilter(dictionary);
		ReadVersion(dictionary);
		ReadRevision(dictionary);
		ReadKeyLength(dictionary);
		ReadOwnerHash(dictionary);
		ReadUserHash(dictionary);
		ReadPermissions(dictionary);
		// Only revision 4 and later carry EncryptMetadata and crypt filters; older files keep the
		// RC4 defaults for streams and strings.
		if (revision >= 4)
		{
			ReadEncryptMetadata(dictionary);
			ReadCryptFilters(dictionary);
		}
		// Revision 5 and later need the wrapped keys and the Perms block; a missing or wrong-sized
		// entry throws LoadException.
		if (revision >= 5)
		{
			ReadUserKey(dictionary);
			ReadOwnerKey(dictionary);
			ReadPerms(dictionary);
		}
		ReadFileId(ids);
	}

	/// <summary>
	/// Any revision of 5 or more other than 6 goes to the revision 5 check.
	/// </summary>
	private bool IsOwnerPassword(string password)
	{
		if (revision < 5)
		{
			return CheckOwnerPasswordRc4(password);
		}
		if (revision == 6)
		{
			return CheckOwnerPasswordRev6(password);
		}
		return CheckOwnerPasswordRev5(password);
	}

	private bool IsUserPassword(string password)
	{
		if (revision < 5)
		{
			return CheckUserHashRc4(password);
		}
		if (revision == 6)
		{
			return CheckUserPasswordRev6(password);
		}
		return CheckUserPasswordRev5(password);
	}

	/// <summary>
	/// Takes up to 32 characters, encodes them with Encoding.Default, and fills the rest of the 32
	/// bytes from PasswordPadding. For "abc", bytes 0..2 hold the password and padding starts at
	/// byte 3. A null or empty password yields a copy of the padding.
	/// </summary>
	private byte[] PadPassword(string password)
	{
		byte[] padded;
		if (!string.IsNullOrEmpty(password))
		{
			padded = new byte[32];
			int length = Math.Min(password.Length, 32);
			Array.Copy(Encoding.Default.GetBytes(password), padded, length);
			Array.Copy(PasswordPadding, 0, padded, length, 32 - length);
		}
		else
		{
			padded = (byte[])PasswordPadding.Clone();
		}
		return padded;
	}

	/// <summary>
	/// UTF-8 encodes the password for revisions 5 and 6 and keeps at most 127 bytes. A 200-byte
	/// encoding keeps its first 127 bytes; a 127-byte one is returned whole.
	/// </summary>
	private byte[] PreparePassword(string password)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(password);
		if (bytes.Length >= 128)
		{
			byte[] truncated = new byte[127];
			Array.Copy(bytes, truncated, truncated.Length);
			return truncated;
		}
		return bytes;
	}

	/// <summary>
	/// MD5 runs over the padded password, the owner entry, the permissions and the file ID. When
	/// metadata is left unencrypted from revision 4, four 0xFF bytes are appended as well. Revision
	/// 3 and later then re-hash the first keyLength/8 bytes 50 times. The key is the first 5 bytes
	/// for revision 2, or keyLength/8 bytes otherwise, so 128 bits gives 16 bytes.
	/// </summary>
	private byte[] ComputeRc4FileKey(string password, int bits)
	{
		byte[] hash = PadPassword(password);
		byte[] output = new byte[32];
		MD5 md5 = MD5.Create();
		md5.TransformBlock(hash, 0, hash.Length, output, 0);
		md5.TransformBlock(ownerHash, 0, ownerHash.Length, output, 0);
		byte[] buffer = new byte[4];
		// Permissions go in little-endian order: -3904 (0xFFFFF0C0) becomes C0 F0 FF FF.
		buffer[0] = (byte)permissions;
		buffer[1] = (byte)(permissions >> 8);
		buffer[2] = (byte)(permissions >> 16);
		buffer[3] = (byte)(permissions >> 24);
		// TransformFinalBlock must be called exactly once, on the last piece. With no file ID and
		// no trailing 0xFF block, the permissions are that last piece.
		if (fileIdMissing && (revision < 4 || encryptMetadata))
		{
			md5.TransformFinalBlock(buffer, 0, 4);
		}
		else
		{
			md5.TransformBlock(buffer, 0, 4, output, 0);
		}
		if (!fileIdMissing)
		{
			if (revision >= 4 && !encryptMetadata)
			{
				md5.TransformBlock(fileId, 0, fileId.Length, output, 0);
			}
			else
			{
				md5.TransformFinalBlock(fileId, 0, fileId.Length);
			}
		}
		// The 0xFF block, when present, is always the final input.
		if (revision >= 4 && !encryptMetadata)
		{
			buffer[0] = byte.MaxValue;
			buffer[1] = byte.MaxValue;
			buffer[2] = byte.MaxValue;
			buffer[3] = byte.MaxValue;
			md5.TransformFinalBlock(buffer, 0, buffer.Length);
		}
		// The hash is cloned because the MD5 instance is replaced just below.
		hash = (byte[])md5.Hash.Clone();
		md5 = MD5.Create();
		if (revision >= 3)
		{
			for (int i = 0; i < 50; i++)
			{
				hash = md5.ComputeHash(hash, 0, keyLength / 8);
			}
		}
		byte[] key = null;
		int length = 5;
		if (revision == 2)
		{
			key = new byte[length];
		}
		else if (revision >= 3)
		{
			length = keyLength / 8;
			key = new byte[length];
		}
		Array.Copy(hash, 0, key, 0, length);
		return key;
	}

	/// <summary>
	/// For revision 5 a passing owner password is used first. The key is SHA-256 of the password,
	/// the owner key salt (bytes 40..47) and the full 48-byte user entry. With that key,
	/// AES-256-CBC (zero IV, no padding) unwraps the 32-byte owner key. Otherwise the user password
	/// with the user key salt unwraps the user key.
	/// </summary>
	private byte[] ComputeAes256FileKey(string owner, string user)
	{
		if (CheckOwnerPasswordRev5(owner))
		{
			byte[] password = PreparePassword(owner);
			byte[] input = new byte[password.Length + 56];
			Array.Copy(password, input, password.Length);
			Array.Copy(ownerHash, 40, input, password.Length, 8);
			Array.Copy(userHash, 0, input, password.Length + 8, userHash.Length);
			SHA256 sha = SHA256.Create();
			sha.TransformFinalBlock(input, 0, input.Length);
			byte[] key = sha.Hash;
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			rijndaelManaged.Key = key;
			rijndaelManaged.IV = new byte[16];
			rijndaelManaged.Mode = CipherMode.CBC;
			rijndaelManaged.Padding = PaddingMode.None;
			return rijndaelManaged.CreateDecryptor().TransformFinalBlock(ownerKey, 0, ownerKey.Length);
		}
		byte[] userBytes = PreparePassword(user);
		byte[] userInput = new byte[userBytes.Length + 8];
		Array.Copy(userBytes, userInput, userBytes.Length);
		Array.Copy(userHash, 40, userInput, userBytes.Length, 8);
		SHA256 userSha = SHA256.Create();
		userSha.TransformFinalBlock(userInput, 0, userInput.Length);
		byte[] userKeyHash = userSha.Hash;
		RijndaelManaged rijndaelManaged2 = new RijndaelManaged();
		rijndaelManaged2.Key = userKeyHash;
		rijndaelManaged2.IV = new byte[16];
		rijndaelManaged2.Mode = CipherMode.CBC;
		rijndaelManaged2.Padding = PaddingMode.None;
		return rijndaelManaged2.CreateDecryptor().TransformFinalBlock(userKey, 0, userKey.Length);
	}

	/// <summary>
	/// An empty owner password falls back to the user password. The owner password is padded and
	/// hashed with MD5, and revision 3 and later re-hash it 50 times. The result is cut to 5 or
	/// keyLength/8 bytes to form an RC4 key. With keyOnly, that key is returned for
	/// RecoverUserPassword.
	/// </summary>
	private byte[] ComputeOwnerHashRc4(string owner, string user, bool keyOnly)
	{
		if ("".Equals(owner) && !"".Equals(user))
		{
			owner = user;
		}
		byte[] hash = PadPassword(owner);
		MD5 md5 = MD5.Create();
		hash = md5.ComputeHash(hash);
		if (revision >= 3)
		{
			for (int i = 0; i < 50; i++)
			{
				hash = md5.ComputeHash(hash, 0, keyLength / 8);
			}
		}
		int length = 5;
		if (revision >= 3)
		{
			length = keyLength / 8;
		}
		byte[] key = new byte[length];
		Array.Copy(hash, key, length);
		if (keyOnly)
		{
			return key;
		}
		// Otherwise, the padded user password is RC4-encrypted with that key to give the 32-byte
		// owner entry.
		byte[] padded = PadPassword(user);
		Rc4Cipher2 rc4 = new Rc4Cipher2(key, length);
		byte[] result = rc4.TransformBytes(padded, 0, padded.Length);
		if (revision >= 3)
		{
			byte[] roundKey = new byte[key.Length];
			// Revision 3 and later add 19 passes, each keyed with every key byte XORed with the
			// pass number; key byte 0x3A becomes 0x38 on pass 2.
			for (int round = 1; round <= 19; round++)
			{
				for (int j = 0; j < key.Length; j++)
				{
					roundKey[j] = (byte)(key[j] ^ round);
				}
				rc4 = new Rc4Cipher2(roundKey, roundKey.Length);
				result = rc4.TransformBytes(result, 0, result.Length);
			}
		}
		return result;
	}

	/// <summary>
	/// Revision 2 RC4-encrypts the padding with the file key. Later revisions first MD5 the padding
	/// and the file ID. They encrypt the 16-byte digest with the file key, then apply 19 XOR-keyed
	/// passes like the owner entry. The result is those 16 bytes followed by 16 bytes of padding.
	/// </summary>
	private byte[] ComputeUserHashRc4(string password)
	{
		byte[] key = ComputeRc4FileKey(password, keyLength);
		if (revision == 2)
		{
			byte[] padding = (byte[])PasswordPadding.Clone();
			Rc4Cipher2 rc4 = new Rc4Cipher2(key, key.Length);
			return rc4.TransformBytes(padding, 0, padding.Length);
		}
		byte[] output = new byte[32];
		byte[] padded = (byte[])PasswordPadding.Clone();
		MD5 md5 = MD5.Create();
		if (!fileIdMissing)
		{
			md5.TransformBlock(padded, 0, padded.Length, output, 0);
		}
		else
		{
			md5.TransformFinalBlock(padded, 0, padded.Length);
		}
		if (!fileIdMissing)
		{
			md5.TransformFinalBlock(fileId, 0, fileId.Length);
		}
		byte[] hash = (byte[])md5.Hash.Clone();
		Rc4Cipher2 cipher = new Rc4Cipher2(key, key.Length);
		hash = cipher.TransformBytes(hash, 0, hash.Length);
		byte[] roundKey = new byte[key.Length];
		for (int round = 1; round <= 19; round++)
		{
			for (int i = 0; i < key.Length; i++)
			{
				roundKey[i] = (byte)(key[i] ^ (byte)round);
			}
			Rc4Cipher2 roundCipher = new Rc4Cipher2(roundKey, roundKey.Length);
			hash = roundCipher.TransformBytes(hash, 0, hash.Length);
		}
		byte[] result = new byte[32];
		Array.Copy(hash, result, 16);
		Array.Copy(PasswordPadding, 0, result, 16, 16);
		return result;
	}

	/// <summary>
	/// Revision 2 compares all 32 bytes. Later revisions compare only the first 16, matching the
	/// part ComputeUserHashRc4 derives from the password.
	/// </summary>
	private bool CheckUserHashRc4(string password)
	{
		byte[] computed = ComputeUserHashRc4(password);
		byte[] compared;
		if (revision == 2)
		{
			compared = new byte[32];
		}
		else
		{
			compared = new byte[16];
		}
		Array.Copy(computed, compared, compared.Length);
		for (int i = 0; i < compared.Length; i++)
		{
			if (compared[i] != userHash[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// An owner password is accepted when the user password it decrypts from the owner entry passes
	/// the user check.
	/// </summary>
	private bool CheckOwnerPasswordRc4(string password)
	{
		return CheckUserHashRc4(RecoverUserPassword(password));
	}

	/// <summary>
	/// Undoes ComputeOwnerHashRc4. Revision 3 and later apply passes 19 down to 0, where pass 0
	/// uses the plain key, to reverse the encryption order. The padding tail is then cut off and
	/// the rest decoded with Encoding.Default.
	/// </summary>
	private string RecoverUserPassword(string password)
	{
		byte[] key = ComputeOwnerHashRc4(password, "", true);
		byte[] decrypted;
		if (revision == 2)
		{
			Rc4Cipher2 rc4 = new Rc4Cipher2(key, key.Length);
			decrypted = rc4.TransformBytes(ownerHash, 0, ownerHash.Length);
		}
		else
		{
			byte[] roundKey = new byte[key.Length];
			decrypted = (byte[])ownerHash.Clone();
			for (int round = 19; round >= 0; round--)
			{
				for (int i = 0; i < roundKey.Length; i++)
				{
					roundKey[i] = (byte)(key[i] ^ (byte)round);
				}
				Rc4Cipher2 rc4 = new Rc4Cipher2(roundKey, roundKey.Length);
				decrypted = rc4.TransformBytes(decrypted, 0, decrypted.Length);
			}
		}
		int length = GetPaddingStart(decrypted);
		return Encoding.Default.GetString(decrypted, 0, length);
	}

	/// <summary>
	/// Draws random validation and key salts. It hashes the password with the validation salt using
	/// SHA-256 and lays out 32 hash bytes, the validation salt at 32 and the key salt at 40,
	/// totalling 48.
	/// </summary>
	private byte[] CreateUserHashAes(string password)
	{
		byte[] validationSalt = new byte[8];
		byte[] keySalt = new byte[8];
		using (RandomNumberGenerator random = RandomNumberGenerator.Create())
		{
			random.GetBytes(validationSalt);
			random.GetBytes(keySalt);
		}
		byte[] passwordBytes = PreparePassword(password);
		byte[] input = new byte[passwordBytes.Length + 8];
		Array.Copy(passwordBytes, input, passwordBytes.Length);
		Array.Copy(validationSalt, 0, input, passwordBytes.Length, validationSalt.Length);
		SHA256 sha = SHA256.Create();
		sha.TransformFinalBlock(input, 0, input.Length);
		byte[] hash = sha.Hash;
		byte[] result = new byte[48];
		Array.Copy(hash, result, hash.Length);
		Array.Copy(validationSalt, 0, result, hash.Length, validationSalt.Length);
		Array.Copy(keySalt, 0, result, hash.Length + validationSalt.Length, keySalt.Length);
		return result;
	}

	/// <summary>
	/// Reads the key salt from userHash at offset 40, so userHash must already hold the new value.
	/// It wraps the 32-byte key with AES-256-CBC, a zero IV and no padding; 32 bytes is two whole
	/// blocks.
	/// </summary>
	private byte[] CreateUserKeyAes(byte[] key, string password)
	{
		byte[] passwordBytes = PreparePassword(password);
		byte[] input = new byte[passwordBytes.Length + 8];
		Array.Copy(passwordBytes, input, passwordBytes.Length);
		Array.Copy(userHash, 40, input, passwordBytes.Length, 8);
		SHA256 sha = SHA256.Create();
		sha.TransformFinalBlock(input, 0, input.Length);
		byte[] hash = sha.Hash;
		RijndaelManaged rijndaelManaged = new RijndaelManaged();
		rijndaelManaged.Key = hash;
		rijndaelManaged.IV = new byte[16];
		rijndaelManaged.Mode = CipherMode.CBC;
		rijndaelManaged.Padding = PaddingMode.None;
		return rijndaelManaged.CreateEncryptor().TransformFinalBlock(key, 0, key.Length);
	}

	/// <summary>
	/// Works like CreateUserHashAes, but the full 48-byte user entry follows the salt in the hashed
	/// input, binding the owner entry to it.
	/// </summary>
	private byte[] CreateOwnerHashAes(string password, byte[] userHashValue)
	{
		byte[] validationSalt = new byte[8];
		byte[] keySalt = new byte[8];
		using (RandomNumberGenerator random = RandomNumberGenerator.Create())
		{
			random.GetBytes(validationSalt);
			random.GetBytes(keySalt);
		}
		byte[] passwordBytes = PreparePassword(password);
		byte[] input = new byte[passwordBytes.Length + 8 + userHashValue.Length];
		Array.Copy(passwordBytes, input, passwordBytes.Length);
		Array.Copy(validationSalt, 0, input, passwordBytes.Length, validationSalt.Length);
		Array.Copy(userHashValue, 0, input, passwordBytes.Length + 8, userHashValue.Length);
		SHA256 sha = SHA256.Create();
		sha.TransformFinalBlock(input, 0, input.Length);
		byte[] hash = sha.Hash;
		byte[] result = new byte[48];
		Array.Copy(hash, result, hash.Length);
		Array.Copy(validationSalt, 0, result, hash.Length, validationSalt.Length);
		Array.Copy(keySalt, 0, result, hash.Length + validationSalt.Length, keySalt.Length);
		return result;
	}

	/// <summary>
	/// Reads the key salt from ownerHash at offset 40, so ownerHash must be generated first.
	/// </summary>
	private byte[] CreateOwnerKeyAes(byte[] key, string password, byte[] userHashValue)
	{
		byte[] passwordBytes = PreparePassword(password);
		byte[] input = new byte[passwordBytes.Length + 8 + userHashValue.Length];
		Array.Copy(passwordBytes, input, passwordBytes.Length);
		Array.Copy(ownerHash, 40, input, passwordBytes.Length, 8);
		Array.Copy(userHashValue, 0, input, passwordBytes.Length + 8, userHashValue.Length);
		SHA256 sha = SHA256.Create();
		sha.TransformFinalBlock(input, 0, input.Length);
		byte[] hash = sha.Hash;
		RijndaelManaged rijndaelManaged = new RijndaelManaged();
		rijndaelManaged.Key = hash;
		rijndaelManaged.IV = new byte[16];
		rijndaelManaged.Mode = CipherMode.CBC;
		rijndaelManaged.Padding = PaddingMode.None;
		return rijndaelManaged.CreateEncryptor().TransformFinalBlock(key, 0, key.Length);
	}

	/// <summary>
	/// Builds one 16-byte block and encrypts it with fileKey in ECB mode, so fileKey must already
	/// be set.
	/// </summary>
	private byte[] CreatePerms()
	{
		byte[] block = new byte[16];
		uint value = (uint)permissions;
		uint divisor = 16777216;
		// Splits the permissions into little-endian bytes 0..3 by dividing by 2^24, 2^16, 2^8 and
		// 1 from index 3 down. 0xFFFFF0C4 gives 255, 255, 240 and 0xC4.
		for (int i = 3; i >= 0; i--)
		{
			block[i] = (byte)(value / divisor);
			value -= block[i] * divisor;
			divisor /= 256;
		}
		block[4] = 1;
		block[5] = 1;
		block[6] = 1;
		block[7] = 1;
		// Byte 8 records the encryptMetadata flag; bytes 12..15 are random filler.
		if (encryptMetadata)
		{
			block[8] = 84;
		}
		else
		{
			block[8] = 70;
		}
		block[9] = 97;
		block[10] = 100;
		block[11] = 98;
		Random random = new Random();
		for (int j = 12; j < 16; j++)
		{
			block[j] = (byte)random.Next(255);
		}
		RijndaelManaged rijndaelManaged = new RijndaelManaged();
		rijndaelManaged.Key = fileKey;
		rijndaelManaged.IV = new byte[16];
		rijndaelManaged.Mode = CipherMode.ECB;
		rijndaelManaged.Padding = PaddingMode.None;
		return rijndaelManaged.CreateEncryptor().TransformFinalBlock(block, 0, block.Length);
	}

	/// <summary>
	/// Hashes the password with the validation salt (user bytes 32..39) using SHA-256 and compares
	/// the result with the first 32 bytes of the user entry.
	/// </summary>
	private bool CheckUserPasswordRev5(string password)
	{
		byte[] passwordBytes = PreparePassword(password);
		byte[] input = new byte[passwordBytes.Length + 8];
		Array.Copy(passwordBytes, input, passwordBytes.Length);
		Array.Copy(userHash, 32, input, passwordBytes.Length, 8);
		SHA256 sha = SHA256.Create();
		sha.TransformFinalBlock(input, 0, input.Length);
		byte[] hash = sha.Hash;
		for (int i = 0; i < hash.Length; i++)
		{
			if (hash[i] != userHash[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Like the user check, but uses the owner validation salt and appends the whole 48-byte user
	/// entry before hashing.
	/// </summary>
	private bool CheckOwnerPasswordRev5(string password)
	{
		byte[] passwordBytes = PreparePassword(password);
		byte[] input = new byte[passwordBytes.Length + 56];
		Array.Copy(passwordBytes, input, passwordBytes.Length);
		Array.Copy(ownerHash, 32, input, passwordBytes.Length, 8);
		Array.Copy(userHash, 0, input, passwordBytes.Length + 8, userHash.Length);
		SHA256 sha = SHA256.Create();
		sha.TransformFinalBlock(input, 0, input.Length);
		byte[] hash = sha.Hash;
		for (int i = 0; i < hash.Length; i++)
		{
			if (hash[i] != ownerHash[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A non-empty owner password takes the owner branch. It builds the hash input with the owner
	/// key salt and the user entry, runs ComputeRev6Hash and unwraps the owner key. Otherwise the
	/// user password, the user key salt and the user key are used. Both unwraps use AES-256-CBC
	/// with a zero IV and no padding.
	/// </summary>
	private byte[] ComputeRev6FileKey(string owner, string user)
	{
		byte[] key;
		if (owner != null && owner != "")
		{
			byte[] passwordBytes = PreparePassword(owner);
			byte[] input = new byte[passwordBytes.Length + 56];
			Array.Copy(passwordBytes, input, passwordBytes.Length);
			Array.Copy(ownerHash, 40, input, passwordBytes.Length, 8);
			Array.Copy(userHash, 0, input, passwordBytes.Length + 8, userHash.Length);
			byte[] hash = ComputeRev6Hash(input, passwordBytes, userHash);
			byte[] intermediateKey = new byte[32];
			Array.Copy(hash, 0, intermediateKey, 0, 32);
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			rijndaelManaged.Key = intermediateKey;
			rijndaelManaged.IV = new byte[16];
			rijndaelManaged.Mode = CipherMode.CBC;
			rijndaelManaged.Padding = PaddingMode.None;
			key = rijndaelManaged.CreateDecryptor().TransformFinalBlock(ownerKey, 0, ownerKey.Length);
		}
		else
		{
			byte[] passwordBytes = PreparePassword(user);
			byte[] input = new byte[passwordBytes.Length + 8];
			Array.Copy(passwordBytes, input, passwordBytes.Length);
			Array.Copy(userHash, 40, input, passwordBytes.Length, 8);
			byte[] hash = ComputeRev6Hash(input, passwordBytes, null);
			byte[] intermediateKey = new byte[32];
			Array.Copy(hash, 0, intermediateKey, 0, 32);
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			rijndaelManaged.Key = intermediateKey;
			rijndaelManaged.IV = new byte[16];
			rijndaelManaged.Mode = CipherMode.CBC;
			rijndaelManaged.Padding = PaddingMode.None;
			key = rijndaelManaged.CreateDecryptor().TransformFinalBlock(userKey, 0, userKey.Length);
		}
		return key;
	}

	/// <summary>
	/// Starts from SHA-256 of the input. Each round repeats password, hash and (for owner checks)
	/// the 48-byte user entry 64 times. It encrypts that with AES-128-CBC, using hash bytes 0..15
	/// as key and 16..31 as IV.
	/// </summary>
	private byte[] ComputeRev6Hash(byte[] input, byte[] password, byte[] userHashValue)
	{
		string[] hashNames = new string[3]
		{
			ResourceStrings.DecodeString("", 62493),
			ResourceStrings.DecodeString("", 61931),
			ResourceStrings.DecodeString("", 63380)
		};
		byte[] hash = SHA256.Create().ComputeHash(input);
		byte[] encrypted = null;
		// The loop runs at least 64 rounds; encrypted is only read once round reaches 64. It then
		// continues while the last ciphertext byte exceeds round - 32. Last byte 40 continues at
		// round 64 (40 > 32) and stops by round 72 (40 > 40 fails).
		for (int round = 0; round < 64 || (encrypted[encrypted.Length - 1] & 0xFF) > round - 32; round++)
		{
			byte[] block;
			if (userHashValue != null && userHashValue.Length >= 48)
			{
				block = new byte[64 * (password.Length + hash.Length + 48)];
			}
			else
			{
				block = new byte[64 * (password.Length + hash.Length)];
			}
			int offset = 0;
			for (int i = 0; i < 64; i++)
			{
				Array.Copy(password, 0, block, offset, password.Length);
				offset += password.Length;
				Array.Copy(hash, 0, block, offset, hash.Length);
				offset += hash.Length;
				if (userHashValue != null && userHashValue.Length >= 48)
				{
					Array.Copy(userHashValue, 0, block, offset, 48);
					offset += 48;
				}
			}
			byte[] key = new byte[16];
			byte[] iv = new byte[16];
			Array.Copy(hash, 0, key, 0, 16);
			Array.Copy(hash, 16, iv, 0, 16);
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			rijndaelManaged.Key = key;
			rijndaelManaged.IV = iv;
			rijndaelManaged.Mode = CipherMode.CBC;
			rijndaelManaged.Padding = PaddingMode.None;
			encrypted = rijndaelManaged.CreateEncryptor().TransformFinalBlock(block, 0, block.Length);
			byte[] head = new byte[16];
			Array.Copy(encrypted, 0, head, 0, 16);
			// The first 16 ciphertext bytes, read as an unsigned big-endian number, select one of
			// the three names in hashNames for the next round's hash.
			BigInteger number = new BigInteger(1, head);
			int index = number.Mod(new BigInteger(ResourceStrings.DecodeString("", 59030))).IntValue;
			HashAlgorithm hashAlgorithm = HashAlgorithm.Create(hashNames[index]);
			hash = hashAlgorithm.ComputeHash(encrypted);
		}
		// A digest longer than 32 bytes is cut to its first 32.
		if (hash.Length > 32)
		{
			byte[] truncated = new byte[32];
			Array.Copy(hash, 0, truncated, 0, 32);
			return truncated;
		}
		return hash;
	}

	/// <summary>
	/// Mirrors CheckUserPasswordRev5, but uses the iterated hash in place of one SHA-256.
	/// </summary>
	private bool CheckUserPasswordRev6(string password)
	{
		byte[] passwordBytes = PreparePassword(password);
		byte[] input = new byte[passwordBytes.Length + 8];
		Array.Copy(passwordBytes, input, passwordBytes.Length);
		Array.Copy(userHash, 32, input, passwordBytes.Length, 8);
		byte[] hash = ComputeRev6Hash(input, passwordBytes, null);
		for (int i = 0; i < hash.Length; i++)
		{
			if (hash[i] != userHash[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Mirrors CheckOwnerPasswordRev5, and passes the user entry so each round's block includes it.
	/// </summary>
	private bool CheckOwnerPasswordRev6(string password)
	{
		byte[] passwordBytes = PreparePassword(password);
		byte[] input = new byte[passwordBytes.Length + 56];
		Array.Copy(passwordBytes, input, passwordBytes.Length);
		Array.Copy(ownerHash, 32, input, passwordBytes.Length, 8);
		Array.Copy(userHash, 0, input, passwordBytes.Length + 8, userHash.Length);
		byte[] hash = ComputeRev6Hash(input, passwordBytes, userHash);
		for (int i = 0; i < hash.Length; i++)
		{
			if (hash[i] != ownerHash[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Tries the longest suffix first. For each length from 32 down to 1, it compares the last
	/// length bytes of data with the first length bytes of padding. A match returns where the
	/// padding starts, so a 3-byte password followed by 29 padding bytes returns 3. With no match
	/// it returns 0. Data must hold at least 32 bytes.
	/// </summary>
	private int GetPaddingStart(byte[] data)
	{
		for (int length = 32; length > 0; length--)
		{
			byte[] tail = new byte[length];
			Array.Copy(data, 32 - length, tail, 0, tail.Length);
			byte[] padding = new byte[length];
			Array.Copy(PasswordPadding, 0, padding, 0, padding.Length);
			if (BytesEqual(tail, padding))
			{
				return 32 - length;
			}
		}
		return 0;
	}

	private bool BytesEqual(byte[] first, byte[] second)
	{
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A missing filter name throws LoadException; any name other than the one supported throws
	/// UnsupportedEncryptionException.
	/// </summary>
	private void ReadFilter(PdfDictionary2 dictionary)
	{
		PdfName filter = dictionary[ResourceStrings.DecodeString("", 58962)] as PdfName;
		if (filter == null)
		{
			throw new LoadException();
		}
		if (filter.GetName() != ResourceStrings.DecodeString("", 60323))
		{
			throw new UnsupportedEncryptionException();
		}
	}

	/// <summary>
	/// Accepts version values 0 to 5 and rejects the rest.
	/// </summary>
	private void ReadVersion(PdfDictionary2 dictionary)
	{
		PdfNumber number = dictionary[ResourceStrings.DecodeString("", 62441)] as PdfNumber;
		if (number == null)
		{
			revision = 0;
			return;
		}
		int value = (int)number.GetValue();
		if (value < 0 || value > 5)
		{
			throw new UnsupportedEncryptionException();
		}
		version = value;
	}

	/// <summary>
	/// Defaults to 40 bits when absent. Multiples of 8 from 40 to 128 are accepted, so 56 passes
	/// and 60 fails. 256 is accepted only when revision is 5 or 6; any other value throws
	/// StreamException.
	/// </summary>
	private void ReadKeyLength(PdfDictionary2 dictionary)
	{
		PdfNumber number = dictionary[ResourceStrings.DecodeString("", 59081)] as PdfNumber;
		if (number == null)
		{
			keyLength = 40;
			return;
		}
		int value = (int)number.GetValue();
		if ((value >= 40 && value <= 128 && value % 8 == 0) || (value == 256 && (revision == 5 || revision == 6)))
		{
			keyLength = value;
			return;
		}
		throw new StreamException();
	}

	/// <summary>
	/// The revision entry is required; only values 2 to 6 are stored in the field.
	/// </summary>
	private void ReadRevision(PdfDictionary2 dictionary)
	{
		PdfNumber number = dictionary[ResourceStrings.DecodeString("", 60353)] as PdfNumber;
		if (number == null)
		{
			throw new LoadException();
		}
		int value = (int)number.GetValue();
		if (value >= 2 && value <= 6)
		{
			revision = value;
		}
		if (revision > 6)
		{
			throw new UnsupportedEncryptionException();
		}
	}

	private void ReadOwnerHash(PdfDictionary2 dictionary)
	{
		ownerHash = ReadHashString(ResourceStrings.DecodeString("", 61977), dictionary);
	}

	private void ReadUserHash(PdfDictionary2 dictionary)
	{
		userHash = ReadHashString(ResourceStrings.DecodeString("", 61549), dictionary);
	}

	/// <summary>
	/// From revision 5, exactly 48 bytes are returned as they are, longer strings are cut to 48,
	/// and shorter ones throw. Below revision 5, only exactly 32 bytes are accepted.
	/// </summary>
	private byte[] ReadHashString(string key, PdfDictionary2 dictionary)
	{
		PdfString value = dictionary[key] as PdfString;
		if (value == null)
		{
			throw new LoadException();
		}
		byte[] bytes = value.GetBytes();
		if (revision >= 5)
		{
			if (bytes.Length == 48)
			{
				return bytes;
			}
			if (bytes.Length < 48)
			{
				throw new LoadException();
			}
			byte[] trimmed = new byte[48];
			Array.Copy(bytes, 0, trimmed, 0, trimmed.Length);
			return trimmed;
		}
		if (bytes.Length == 32)
		{
			return bytes;
		}
		throw new LoadException();
	}

	/// <summary>
	/// Read as a signed int; the high permission bits usually make it negative, and the
	/// little-endian packing elsewhere handles that.
	/// </summary>
	private void ReadPermissions(PdfDictionary2 dictionary)
	{
		PdfNumber number = dictionary[ResourceStrings.DecodeString("", 57541)] as PdfNumber;
		if (number == null)
		{
			throw new LoadException();
		}
		permissions = (int)number.GetValue();
	}

	/// <summary>
	/// An absent flag counts as true.
	/// </summary>
	private void ReadEncryptMetadata(PdfDictionary2 dictionary)
	{
		PdfBoolean value = dictionary[ResourceStrings.DecodeString("", 59594)] as PdfBoolean;
		if (value == null)
		{
			encryptMetadata = true;
		}
		else
		{
			encryptMetadata = value.GetValue();
		}
	}

	/// <summary>
	/// The stream and string filter names are both looked up in the same filter dictionary; an
	/// absent name means no encryption for that scope.
	/// </summary>
	private void ReadCryptFilters(PdfDictionary2 dictionary)
	{
		PdfName streamFilter = dictionary[ResourceStrings.DecodeString("", 63675)] as PdfName;
		PdfName stringFilter = dictionary[ResourceStrings.DecodeString("", 58421)] as PdfName;
		if (streamFilter != null)
		{
			ReadCryptMethod(dictionary[ResourceStrings.DecodeString("", 58584)] as PdfDictionary2, streamFilter.GetName(), out streamMethod);
		}
		else
		{
			streamMethod = CryptMethod.None;
		}
		if (stringFilter != null)
		{
			ReadCryptMethod(dictionary[ResourceStrings.DecodeString("", 58584)] as PdfDictionary2, stringFilter.GetName(), out stringMethod);
		}
		else
		{
			stringMethod = CryptMethod.None;
		}
	}

	/// <summary>
	/// A missing filter dictionary, named filter or method entry, or an unknown method name, each
	/// yields CryptMethod.None.
	/// </summary>
	private void ReadCryptMethod(PdfDictionary2 filters, string name, out CryptMethod method)
	{
		method = CryptMethod.None;
		if (filters == null)
		{
			return;
		}
		PdfDictionary2 filter = filters[name] as PdfDictionary2;
		if (filter == null)
		{
			return;
		}
		PdfName methodName = filter[ResourceStrings.DecodeString("", 57670)] as PdfName;
		if (methodName == null)
		{
			return;
		}
		string text = methodName.GetName();
		if (text == ResourceStrings.DecodeString("", 57821))
		{
			method = CryptMethod.Rc4;
		}
		else if (text == ResourceStrings.DecodeString("", 58486))
		{
			method = CryptMethod.AesV2;
		}
		else if (text == ResourceStrings.DecodeString("", 61849))
		{
			method = CryptMethod.AesV3;
		}
		else
		{
			method = CryptMethod.None;
		}
	}

	/// <summary>
	/// Uses the first element of the ID array. A null array or a non-string first element gives a
	/// fresh 16-byte ID and sets fileIdMissing.
	/// </summary>
	private void ReadFileId(PdfArray ids)
	{
		if (ids != null)
		{
			PdfString id = ids[0] as PdfString;
			if (id != null)
			{
				fileId = id.GetBytes();
				fileIdMissing = false;
				return;
			}
		}
		fileId = new byte[16];
		fileIdMissing = true;
	}

	/// <summary>
	/// length is used only when the cipher is first created; later calls just rekey the cached
	/// instance.
	/// </summary>
	private Rc4Cipher2 GetRc4Cipher(byte[] key, int length)
	{
		if (rc4Cipher != null)
		{
			rc4Cipher.SetKey(key);
		}
		else
		{
			rc4Cipher = new Rc4Cipher2(key, length);
		}
		return rc4Cipher;
	}

	private AesCipher GetAesCipher(byte[] key)
	{
		if (aesCipher != null)
		{
			aesCipher.SetKey(key);
		}
		else
		{
			aesCipher = new AesCipher(key);
		}
		return aesCipher;
	}

	/// <summary>
	/// Any scope other than Stream uses the string method.
	/// </summary>
	private CryptMethod GetCryptMethod(CryptScope scope)
	{
		if (scope == CryptScope.Stream)
		{
			return streamMethod;
		}
		return stringMethod;
	}

	/// <summary>
	/// The owner key must be a 32-byte string; anything else throws LoadException. ReadUserKey
	/// applies the same rule.
	/// </summary>
	private void ReadOwnerKey(PdfDictionary2 dictionary)
	{
		if (!(dictionary[ResourceStrings.DecodeString("", 61381)] is PdfString value) || value.GetBytes().Length != 32)
		{
			throw new LoadException();
		}
		ownerKey = value.GetBytes();
	}

	private void ReadUserKey(PdfDictionary2 dictionary)
	{
		if (!(dictionary[ResourceStrings.DecodeString("", 62796)] is PdfString value) || value.GetBytes().Length != 32)
		{
			throw new LoadException();
		}
		userKey = value.GetBytes();
	}

	/// <summary>
	/// The Perms string must be exactly 16 bytes, one AES block.
	/// </summary>
	private void ReadPerms(PdfDictionary2 dictionary)
	{
		if (!(dictionary[ResourceStrings.DecodeString("", 59495)] is PdfString value) || value.GetBytes().Length != 16)
		{
			throw new LoadException();
		}
		perms = value.GetBytes();
	}

	/// <summary>
	/// Copies the first 16 bytes, so id must hold at least 16 or Array.Copy throws.
	/// </summary>
	public void SetFileId(byte[] id)
	{
		fileId = new byte[16];
		Array.Copy(id, fileId, fileId.Length);
		fileIdMissing = false;
	}

	/// <summary>
	/// Returns the stored array itself, so changes a caller makes to it reach later key derivation.
	/// </summary>
	public byte[] GetFileId()
	{
		return fileId;
	}

	/// <summary>
	/// Checks run in order: version 1 or a 40-bit key reports RC4 40-bit first. Next, version 4
	/// with AESV2 on either scope reports AES 128, and version 5 reports AES 256. Anything else
	/// reports RC4 128.
	/// </summary>
	public EncryptionLevel GetProtectionLevel()
	{
		if (version == 1 || keyLength == 40)
		{
			return EncryptionLevel.Rc4_40Bit;
		}
		if (version == 4 && (streamMethod == CryptMethod.AesV2 || stringMethod == CryptMethod.AesV2))
		{
			return EncryptionLevel.Aes_128Bit;
		}
		if (version == 5)
		{
			return EncryptionLevel.Aes_256Bit;
		}
		return EncryptionLevel.Rc4_128Bit;
	}

	public byte[] GetUserHash()
	{
		return userHash;
	}

	public byte[] GetOwnerHash()
	{
		return ownerHash;
	}

	public byte[] GetOwnerKey()
	{
		return ownerKey;
	}

	public byte[] GetUserKey()
	{
		return userKey;
	}

	public byte[] GetPerms()
	{
		return perms;
	}

	/// <summary>
	/// Tries the owner password first. On success below revision 5 it also recovers the user
	/// password, because the RC4 file key is derived from it. A user-only match clears the owner
	/// password, so ComputeFileKey takes the user branch for revision 6. Call this before
	/// ComputeFileKey.
	/// </summary>
	public bool TryAuthenticate(string password)
	{
		if (IsOwnerPassword(password))
		{
			ownerPassword = password;
			if (revision < 5)
			{
				userPassword = RecoverUserPassword(password);
			}
			return true;
		}
		if (IsUserPassword(password))
		{
			ownerPassword = "";
			userPassword = password;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Requires a prior ComputeObjectKey, since every cipher case uses objectKey. RC4 handles both
	/// directions with the same transform.
	/// </summary>
	public void EncryptBytes(byte[] data, int offset, int count, Stream output, CryptScope scope)
	{
		switch (GetCryptMethod(scope))
		{
		case CryptMethod.None:
			output.Write(data, offset, count);
			break;
		case CryptMethod.Rc4:
			GetRc4Cipher(objectKey, objectKey.Length).WriteTransformed(data, offset, count, output);
			break;
		case CryptMethod.AesV2:
		case CryptMethod.AesV3:
			GetAesCipher(objectKey).DecryptTo(data, offset, count, output);
			break;
		}
	}

	/// <summary>
	/// With no encryption, count bytes are copied one at a time from input.
	/// </summary>
	public void EncryptStream(Stream input, int count, Stream output, CryptScope scope)
	{
		switch (GetCryptMethod(scope))
		{
		case CryptMethod.None:
			for (int i = 0; i < count; i++)
			{
				output.WriteByte((byte)input.ReadByte());
			}
			break;
		case CryptMethod.Rc4:
			GetRc4Cipher(objectKey, objectKey.Length).TransformStream(input, count, output);
			break;
		case CryptMethod.AesV2:
		case CryptMethod.AesV3:
			GetAesCipher(objectKey).DecryptStream(input, count, output);
			break;
		}
	}

	/// <summary>
	/// Takes the cipher from the scope's method in the same way as EncryptBytes, and uses the
	/// current objectKey.
	/// </summary>
	public void DecryptBytes(byte[] data, int offset, int count, Stream output, CryptScope scope)
	{
		switch (GetCryptMethod(scope))
		{
		case CryptMethod.None:
			output.Write(data, offset, count);
			break;
		case CryptMethod.Rc4:
			GetRc4Cipher(objectKey, objectKey.Length).WriteTransformed(data, offset, count, output);
			break;
		case CryptMethod.AesV2:
		case CryptMethod.AesV3:
			GetAesCipher(objectKey).EncryptTo(data, offset, count, output);
			break;
		}
	}

	/// <summary>
	/// Below revision 5 the key comes from the user password; revision 6 uses the iterated hash;
	/// other revisions of 5 or more use the SHA-256 path.
	/// </summary>
	public void ComputeFileKey()
	{
		if (revision < 5)
		{
			fileKey = ComputeRc4FileKey(userPassword, keyLength);
		}
		else if (revision == 6)
		{
			fileKey = ComputeRev6FileKey(ownerPassword, userPassword);
		}
		else
		{
			fileKey = ComputeAes256FileKey(ownerPassword, userPassword);
		}
	}

	/// <summary>
	/// Order matters for revision 5 and later. userHash comes before ownerHash, which hashes it.
	/// Both come before the wrapped keys, which read key salts from them. fileKey comes before
	/// perms, which is encrypted with it.
	/// </summary>
	public void GenerateEncryptionValues()
	{
		if (revision >= 5)
		{
			userHash = CreateUserHashAes(userPassword);
			ownerHash = CreateOwnerHashAes(ownerPassword, userHash);
			fileKey = new byte[32];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(fileKey);
			}
			userKey = CreateUserKeyAes(fileKey, userPassword);
			ownerKey = CreateOwnerKeyAes(fileKey, ownerPassword, userHash);
			perms = CreatePerms();
			streamMethod = CryptMethod.AesV3;
			stringMethod = CryptMethod.AesV3;
		}
		else
		{
			// ownerHash must be set first because ComputeRc4FileKey, which ComputeUserHashRc4 also
			// calls, mixes it into the MD5 input.
			ownerHash = ComputeOwnerHashRc4(ownerPassword, userPassword, false);
			userHash = ComputeUserHashRc4(userPassword);
			fileKey = ComputeRc4FileKey(userPassword, keyLength);
			// Revision 4 switches both scopes to AESV2; other RC4 revisions keep whatever methods
			// are already set.
			if (revision == 4)
			{
				streamMethod = CryptMethod.AesV2;
				stringMethod = CryptMethod.AesV2;
			}
		}
	}

	/// <summary>
	/// From revision 5 the file key is used directly. Earlier revisions append three low bytes of
	/// the object number and two of the generation, little-endian, to the file key. They hash this
	/// with MD5 and keep min(fileKey length + 5, 16) bytes. Object 0x012345 generation 0 appends 45
	/// 23 01 00 00.
	/// </summary>
	public void ComputeObjectKey(int objectNumber, int generation, CryptScope scope)
	{
		if (revision >= 5)
		{
			objectKey = fileKey;
			return;
		}
		// A repeated call for the same object number keeps the previous key.
		if (currentObjectNumber == objectNumber)
		{
			return;
		}
		currentObjectNumber = objectNumber;
		if (objectKey == null)
		{
			// The array is sized on the first call, so a 5-byte file key gives 10-byte object keys
			// and a 16-byte one gives 16.
			objectKey = new byte[Math.Min(fileKey.Length + 5, 16)];
		}
		int length = fileKey.Length;
		byte[] data = new byte[length + 5];
		Array.Copy(fileKey, 0, data, 0, length);
		data[length] = (byte)(objectNumber & 0xFF);
		data[length + 1] = (byte)((objectNumber >> 8) & 0xFF);
		data[length + 2] = (byte)((objectNumber >> 16) & 0xFF);
		data[length + 3] = (byte)(generation & 0xFF);
		data[length + 4] = (byte)((generation >> 8) & 0xFF);
		CryptMethod method = (scope == CryptScope.Stream) ? streamMethod : stringMethod;
		// For AESV2, four fixed bytes are appended before hashing, so AES and RC4 keys for the
		// same object differ.
		if (method == CryptMethod.AesV2)
		{
			int saltOffset = data.Length;
			byte[] salted = new byte[data.Length + 4];
			Array.Copy(data, salted, data.Length);
			salted[saltOffset] = 115;
			salted[saltOffset + 1] = 65;
			salted[saltOffset + 2] = 108;
			salted[saltOffset + 3] = 84;
			data = salted;
		}
		MD5 md5 = MD5.Create();
		md5.TransformFinalBlock(data, 0, data.Length);
		Array.Copy(md5.Hash, 0, objectKey, 0, objectKey.Length);
	}
}
