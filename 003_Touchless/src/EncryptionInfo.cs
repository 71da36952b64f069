using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The standard security handler of a document: passwords, permissions, the O/U (and, for
/// revision 5, OE/UE/Perms) strings, and the file key that strings and streams are encrypted with.
/// Revisions 2 and 3 use RC4, revision 4 AES-128 and revision 5 AES-256.
/// </summary>
internal class EncryptionInfo
{
	/// <summary>
	/// The 32-byte padding string that pads or replaces a password for revisions 2 to 4.
	/// </summary>
	private static readonly byte[] Padding = new byte[]
	{
		0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
		0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
	};

	private static readonly byte[] AesSalt = new byte[] { 0x73, 0x41, 0x6C, 0x54 };

	private string ownerPassword = "";

	private string userPassword = "";

	private byte[] documentId = new byte[0];

	private byte[] ownerHash;

	private byte[] userHash;

	private byte[] ownerKey;

	private byte[] userKey;

	private byte[] perms;

	private byte[] fileKey;

	private bool encryptMetadata = true;

	public EncryptionInfo()
	{
	}

	/// <summary>
	/// Reads an Encrypt dictionary and the file's ID array. A filter other than Standard, or a
	/// revision outside 2..5, throws CacheErrorSeven.
	/// </summary>
	public EncryptionInfo(PdfDictionary2 encryptDictionary, PdfArray id)
	{
		PdfName filter = encryptDictionary["Filter"] as PdfName;
		if (filter == null || filter.GetValue() != "Standard")
		{
			throw new CacheErrorSeven();
		}
		this.Version = GetInt(encryptDictionary, "V", 0);
		this.Revision = GetInt(encryptDictionary, "R", 0);
		if (this.Revision < 2 || this.Revision > 5)
		{
			throw new CacheErrorSeven();
		}
		this.KeyLength = GetInt(encryptDictionary, "Length", 40);
		this.Permissions = GetInt(encryptDictionary, "P", 0);
		this.ownerHash = GetBytes(encryptDictionary, "O");
		this.userHash = GetBytes(encryptDictionary, "U");
		this.ownerKey = GetBytes(encryptDictionary, "OE");
		this.userKey = GetBytes(encryptDictionary, "UE");
		this.perms = GetBytes(encryptDictionary, "Perms");
		if (this.ownerHash == null || this.userHash == null)
		{
			throw new CacheErrorSeven();
		}
		PdfBoolean metadata = encryptDictionary["EncryptMetadata"] as PdfBoolean;
		if (metadata != null)
		{
			this.encryptMetadata = metadata.GetValue();
		}
		if (this.Revision == 4)
		{
			this.KeyLength = 128;
		}
		else if (this.Revision == 5)
		{
			this.KeyLength = 256;
		}
		PdfString first = id != null ? id[0] as PdfString : null;
		if (first != null)
		{
			this.documentId = first.GetBytes();
		}
	}

	public string OwnerPassword
	{
		get
		{
			return this.ownerPassword;
		}
		set
		{
			this.ownerPassword = value ?? "";
		}
	}

	public string UserPassword
	{
		get
		{
			return this.userPassword;
		}
		set
		{
			this.userPassword = value ?? "";
		}
	}

	/// <summary>
	/// The P entry: the permission bits as a signed 32-bit number.
	/// </summary>
	public int Permissions { get; set; }

	/// <summary>
	/// Key length in bits.
	/// </summary>
	public int KeyLength { get; set; }

	public int Version { get; set; }

	public int Revision { get; set; }

	/// <summary>
	/// Carried from the RecordTable the document is written with.
	/// </summary>
	public bool Legacy { get; set; }

	public bool EncryptMetadata
	{
		get
		{
			return this.encryptMetadata;
		}
	}

	public void SetDocumentId(byte[] id)
	{
		this.documentId = id;
	}

	public byte[] GetDocumentId()
	{
		return this.documentId;
	}

	public byte[] GetOwnerHash()
	{
		return this.ownerHash;
	}

	public byte[] GetUserHash()
	{
		return this.userHash;
	}

	public byte[] GetOwnerKey()
	{
		return this.ownerKey;
	}

	public byte[] GetUserKey()
	{
		return this.userKey;
	}

	public byte[] GetPerms()
	{
		return this.perms;
	}

	public CipherType GetRevision()
	{
		if (this.Revision >= 5)
		{
			return CipherType.Aes256;
		}
		if (this.Revision == 4)
		{
			return CipherType.Aes128;
		}
		if (this.KeyLength > 40)
		{
			return CipherType.RC4Bits128;
		}
		return CipherType.RC4Bits40;
	}

	/// <summary>
	/// Builds the O and U strings (and for revision 5 the OE, UE and Perms strings) and the file
	/// key from the passwords, permissions, document ID and revision. An empty owner password
	/// takes the user password, as the standard handler prescribes.
	/// </summary>
	public void Reset()
	{
		string owner = this.ownerPassword.Length > 0 ? this.ownerPassword : this.userPassword;
		if (this.Revision >= 5)
		{
			this.fileKey = RandomBytes(32);
			byte[] user = Encoding.UTF8.GetBytes(this.userPassword);
			byte[] ownerBytes = Encoding.UTF8.GetBytes(owner);
			byte[] validationSalt = RandomBytes(8);
			byte[] keySalt = RandomBytes(8);
			this.userHash = Concat(Sha256(Concat(user, validationSalt)), validationSalt, keySalt);
			this.userKey = AesNoPadding(Sha256(Concat(user, keySalt)), this.fileKey, false);
			byte[] ownerValidationSalt = RandomBytes(8);
			byte[] ownerKeySalt = RandomBytes(8);
			this.ownerHash = Concat(Sha256(Concat(ownerBytes, ownerValidationSalt, this.userHash)), ownerValidationSalt, ownerKeySalt);
			this.ownerKey = AesNoPadding(Sha256(Concat(ownerBytes, ownerKeySalt, this.userHash)), this.fileKey, false);
			byte[] block = new byte[16];
			BitConverter.GetBytes(this.Permissions).CopyTo(block, 0);
			block[4] = 255;
			block[5] = 255;
			block[6] = 255;
			block[7] = 255;
			block[8] = (byte)(this.encryptMetadata ? 'T' : 'F');
			block[9] = (byte)'a';
			block[10] = (byte)'d';
			block[11] = (byte)'b';
			Array.Copy(RandomBytes(4), 0, block, 12, 4);
			this.perms = AesNoPadding(this.fileKey, block, false);
			return;
		}
		this.ownerHash = ComputeOwnerHash(owner, this.userPassword);
		this.fileKey = ComputeFileKey(this.userPassword);
		this.userHash = ComputeUserHash(this.fileKey);
	}

	/// <summary>
	/// True when the password opens the document as its user or as its owner; the password found
	/// is kept (for the owner, the user password is recovered from O as well).
	/// </summary>
	public bool CheckPassword(string password)
	{
		password = password ?? "";
		if (this.Revision >= 5)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(password);
			if (this.userHash.Length >= 48 && Equal(Sha256(Concat(bytes, Slice(this.userHash, 32, 8))), this.userHash, 32))
			{
				this.userPassword = password;
				return true;
			}
			if (this.ownerHash.Length >= 48 && Equal(Sha256(Concat(bytes, Slice(this.ownerHash, 32, 8), Slice(this.userHash, 0, 48))), this.ownerHash, 32))
			{
				this.ownerPassword = password;
				return true;
			}
			return false;
		}
		if (this.IsUserPassword(password))
		{
			this.userPassword = password;
			return true;
		}
		string user = this.RecoverUserPassword(password);
		if (this.IsUserPassword(user))
		{
			this.ownerPassword = password;
			this.userPassword = user;
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when the password opens the document; the state found by an earlier check stays.
	/// </summary>
	public bool HasKey(string password)
	{
		string owner = this.ownerPassword;
		string user = this.userPassword;
		bool result = this.CheckPassword(password);
		this.ownerPassword = owner;
		this.userPassword = user;
		return result;
	}

	/// <summary>
	/// Computes the file key from the password that CheckPassword accepted.
	/// </summary>
	public void Initialize()
	{
		if (this.Revision >= 5)
		{
			if (this.ownerPassword.Length > 0 && this.ownerKey != null)
			{
				byte[] owner = Encoding.UTF8.GetBytes(this.ownerPassword);
				this.fileKey = AesNoPadding(Sha256(Concat(owner, Slice(this.ownerHash, 40, 8), Slice(this.userHash, 0, 48))), this.ownerKey, true);
			}
			else if (this.userKey != null)
			{
				byte[] user = Encoding.UTF8.GetBytes(this.userPassword);
				this.fileKey = AesNoPadding(Sha256(Concat(user, Slice(this.userHash, 40, 8))), this.userKey, true);
			}
			return;
		}
		this.fileKey = this.ComputeFileKey(this.userPassword);
	}

	/// <summary>
	/// Encrypts the first length bytes of data for the given object (generation 0): RC4 for
	/// revisions 2 and 3, AES-CBC with a random IV put in front for revisions 4 and 5. Reset (for
	/// a new document) or Initialize (for an opened one) must have made the file key first.
	/// </summary>
	public byte[] Encrypt(byte[] data, int length, int objectNumber)
	{
		if (this.Revision >= 5)
		{
			return AesCbc(this.fileKey, data, length);
		}
		byte[] key = this.ObjectKey(objectNumber, 0);
		if (this.Revision == 4)
		{
			return AesCbc(key, data, length);
		}
		return new Rc4Cipher(key, key.Length).Transform(data, 0, length);
	}

	/// <summary>
	/// Decrypts the first length bytes of data read for the given object: RC4 for revisions 2 and
	/// 3; for revisions 4 and 5 the first 16 bytes are the IV of AES-CBC. Data too short or badly
	/// padded for AES gives an empty result.
	/// </summary>
	public byte[] Decrypt(byte[] data, int length, int objectNumber, int generation)
	{
		if (this.Revision >= 5)
		{
			return AesCbcDecrypt(this.fileKey, data, length);
		}
		byte[] key = this.ObjectKey(objectNumber, generation);
		if (this.Revision == 4)
		{
			return AesCbcDecrypt(key, data, length);
		}
		return new Rc4Cipher(key, key.Length).Transform(data, 0, length);
	}

	private byte[] ObjectKey(int objectNumber, int generation)
	{
		int n = this.fileKey.Length;
		byte[] input = new byte[n + 5 + (this.Revision == 4 ? 4 : 0)];
		Array.Copy(this.fileKey, input, n);
		input[n] = (byte)objectNumber;
		input[n + 1] = (byte)(objectNumber >> 8);
		input[n + 2] = (byte)(objectNumber >> 16);
		input[n + 3] = (byte)generation;
		input[n + 4] = (byte)(generation >> 8);
		if (this.Revision == 4)
		{
			Array.Copy(AesSalt, 0, input, n + 5, 4);
		}
		byte[] hash = Md5(input);
		return Slice(hash, 0, Math.Min(n + 5, 16));
	}

	/// <summary>
	/// Algorithm 3: the owner password (or the user password when it is empty) gives an RC4 key
	/// that encrypts the padded user password; revision 3 and up hash 50 more times and encrypt
	/// 19 more times with the key XORed with the round number.
	/// </summary>
	private byte[] ComputeOwnerHash(string owner, string user)
	{
		byte[] key = this.OwnerRc4Key(owner);
		byte[] result = new Rc4Cipher(key, key.Length).Transform(Pad(user), 0, 32);
		if (this.Revision >= 3)
		{
			for (int i = 1; i <= 19; i++)
			{
				byte[] roundKey = XorKey(key, i);
				result = new Rc4Cipher(roundKey, roundKey.Length).Transform(result, 0, 32);
			}
		}
		return result;
	}

	private byte[] OwnerRc4Key(string owner)
	{
		byte[] hash = Md5(Pad(owner));
		int n = this.Revision == 2 ? 5 : this.KeyLength / 8;
		if (this.Revision >= 3)
		{
			for (int i = 0; i < 50; i++)
			{
				hash = Md5(Slice(hash, 0, n));
			}
		}
		return Slice(hash, 0, n);
	}

	/// <summary>
	/// Reverses Algorithm 3 with a candidate owner password, giving the user password it hides
	/// (without its padding).
	/// </summary>
	private string RecoverUserPassword(string owner)
	{
		byte[] key = this.OwnerRc4Key(owner);
		byte[] result = Slice(this.ownerHash, 0, 32);
		if (this.Revision == 2)
		{
			result = new Rc4Cipher(key, key.Length).Transform(result, 0, 32);
		}
		else
		{
			for (int i = 19; i >= 0; i--)
			{
				byte[] roundKey = XorKey(key, i);
				result = new Rc4Cipher(roundKey, roundKey.Length).Transform(result, 0, 32);
			}
		}
		int length = 32;
		for (int start = 0; start < 32; start++)
		{
			if (Equal(Slice(result, start, 32 - start), Slice(Padding, 0, 32 - start), 32 - start))
			{
				length = start;
				break;
			}
		}
		char[] chars = new char[length];
		for (int i = 0; i < length; i++)
		{
			chars[i] = (char)result[i];
		}
		return new string(chars);
	}

	/// <summary>
	/// Algorithm 2: MD5 of the padded password, O, P (little-endian), the first ID string and,
	/// when metadata is not encrypted (revision 4), FF FF FF FF; revision 3 and up hash the key
	/// 50 more times.
	/// </summary>
	private byte[] ComputeFileKey(string user)
	{
		int n = this.Revision == 2 ? 5 : this.KeyLength / 8;
		byte[] input = Concat(Pad(user), Slice(this.ownerHash, 0, 32), BitConverter.GetBytes(this.Permissions), this.documentId);
		if (this.Revision >= 4 && !this.encryptMetadata)
		{
			input = Concat(input, new byte[] { 255, 255, 255, 255 });
		}
		byte[] hash = Md5(input);
		if (this.Revision >= 3)
		{
			for (int i = 0; i < 50; i++)
			{
				hash = Md5(Slice(hash, 0, n));
			}
		}
		return Slice(hash, 0, n);
	}

	/// <summary>
	/// Algorithms 4 and 5: revision 2 encrypts the padding string with the file key; revision 3
	/// and up encrypt MD5(padding + ID) 20 times and pad the 16 bytes to 32.
	/// </summary>
	private byte[] ComputeUserHash(byte[] key)
	{
		if (this.Revision == 2)
		{
			return new Rc4Cipher(key, key.Length).Transform(Padding, 0, 32);
		}
		byte[] result = Md5(Concat(Padding, this.documentId));
		for (int i = 0; i <= 19; i++)
		{
			byte[] roundKey = XorKey(key, i);
			result = new Rc4Cipher(roundKey, roundKey.Length).Transform(result, 0, 16);
		}
		return Concat(result, new byte[16]);
	}

	private bool IsUserPassword(string password)
	{
		byte[] key = this.ComputeFileKey(password);
		byte[] hash = this.ComputeUserHash(key);
		return Equal(hash, this.userHash, this.Revision == 2 ? 32 : 16);
	}

	private static byte[] Pad(string password)
	{
		byte[] result = new byte[32];
		int length = Math.Min(password.Length, 32);
		for (int i = 0; i < length; i++)
		{
			result[i] = (byte)password[i];
		}
		Array.Copy(Padding, 0, result, length, 32 - length);
		return result;
	}

	private static byte[] XorKey(byte[] key, int value)
	{
		byte[] result = new byte[key.Length];
		for (int i = 0; i < key.Length; i++)
		{
			result[i] = (byte)(key[i] ^ value);
		}
		return result;
	}

	private static byte[] AesCbc(byte[] key, byte[] data, int length)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			aes.GenerateIV();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				return Concat(aes.IV, encryptor.TransformFinalBlock(data, 0, length));
			}
		}
	}

	private static byte[] AesCbcDecrypt(byte[] key, byte[] data, int length)
	{
		if (length < 32 || length % 16 != 0)
		{
			return new byte[0];
		}
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			aes.IV = Slice(data, 0, 16);
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			try
			{
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					return decryptor.TransformFinalBlock(data, 16, length - 16);
				}
			}
			catch (CryptographicException)
			{
				return new byte[0];
			}
		}
	}

	/// <summary>
	/// AES-256 with a zero IV and no padding, as used for the OE, UE and Perms strings.
	/// </summary>
	private static byte[] AesNoPadding(byte[] key, byte[] data, bool decrypt)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			aes.IV = new byte[16];
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.None;
			using (ICryptoTransform transform = decrypt ? aes.CreateDecryptor() : aes.CreateEncryptor())
			{
				return transform.TransformFinalBlock(data, 0, data.Length);
			}
		}
	}

	private static byte[] Md5(byte[] data)
	{
		using (MD5 md5 = MD5.Create())
		{
			return md5.ComputeHash(data);
		}
	}

	private static byte[] Sha256(byte[] data)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return sha.ComputeHash(data);
		}
	}

	private static byte[] RandomBytes(int count)
	{
		byte[] result = new byte[count];
		using (RandomNumberGenerator random = RandomNumberGenerator.Create())
		{
			random.GetBytes(result);
		}
		return result;
	}

	private static byte[] Concat(params byte[][] parts)
	{
		int length = 0;
		foreach (byte[] part in parts)
		{
			length += part.Length;
		}
		byte[] result = new byte[length];
		int offset = 0;
		foreach (byte[] part in parts)
		{
			Array.Copy(part, 0, result, offset, part.Length);
			offset += part.Length;
		}
		return result;
	}

	private static byte[] Slice(byte[] data, int start, int count)
	{
		byte[] result = new byte[Math.Max(0, Math.Min(count, data.Length - start))];
		Array.Copy(data, start, result, 0, result.Length);
		return result;
	}

	private static bool Equal(byte[] a, byte[] b, int count)
	{
		if (a.Length < count || b.Length < count)
		{
			return false;
		}
		for (int i = 0; i < count; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}

	private static int GetInt(PdfDictionary2 dictionary, string key, int fallback)
	{
		PdfNumber number = dictionary[key] as PdfNumber;
		return number != null ? (int)number.GetValue() : fallback;
	}

	private static byte[] GetBytes(PdfDictionary2 dictionary, string key)
	{
		PdfString text = dictionary[key] as PdfString;
		return text != null ? text.GetBytes() : null;
	}
}
