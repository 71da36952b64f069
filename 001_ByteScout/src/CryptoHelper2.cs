/*
 * Turns a password and salt into 16-byte per-block keys, checks a password against stored verifier
 * data, and runs payloads through Rc4Cipher in 1024-byte blocks. The ushort first argument picks
 * the scheme: at 1 or below, an MD5 chain with a full 16-byte key; above 1, SHA-1 with a key
 * length given in bits. The block index is hashed in last, so VerifyPassword uses the block-0 key
 * and ProcessPayload gives block p key p.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

internal class CryptoHelper2
{
	internal static string DefaultLabel = ResourceStrings.DecodeString("", 60425);

	internal static byte[] DeriveKey(ushort a, uint b, byte[] c, string d)
	{
		return DeriveKeyAtIndex(a, b, c, d, 0);
	}

	/// <summary>
	/// At a &lt;= 1, the 5-byte MD5 prefix of the UTF-16 password plus 16 bytes of c is repeated
	/// sixteen times (336 bytes), hashed, cut to 5 bytes, then hashed again with f. On this path b
	/// is ignored and c needs at least 16 bytes.
	/// </summary>
	internal static byte[] DeriveKeyAtIndex(ushort a, uint b, byte[] c, string d, int f)
	{
		byte[] key;
		if (a <= 1)
		{
			byte[] passwordHash = CryptoHelper.HashUnicodeMd5(d);
			byte[] truncated = new byte[21];
			Array.Copy(passwordHash, truncated, 5);
			Array.Copy(c, 0, truncated, 5, 16);
			byte[] repeated = new byte[336];
			for (int n = 0; n < 16; n++)
			{
				Array.Copy(truncated, 0, repeated, n * 21, 21);
			}
			byte[] intermediate = CryptoHelper.ComputeMd5(repeated);
			truncated = new byte[5];
			Array.Copy(intermediate, truncated, 5);
			byte[] blockHash = CryptoHelper.Md5AppendedInt(truncated, f);
			key = new byte[16];
			Array.Copy(blockHash, key, 16);
			return key;
		}
		byte[] salt;
		if (c.Length > 16)
		{
			salt = new byte[16];
			Array.Copy(c, salt, 16);
		}
		else
		{
			salt = c;
		}
		// Only b/8 digest bytes are kept and the rest of the key stays zero: b = 40 keeps 5 bytes
		// and 11 zeros, while b above 128 makes the copy throw.
		byte[] hash = CryptoHelper.Sha1AppendedInt(CryptoHelper.Sha1WithPassword(salt, d), f);
		key = new byte[16];
		Array.Copy(hash, key, (int)(b / 8u));
		return key;
	}

	/// <summary>
	/// A SheetTotal of zero or below fails at once. Otherwise the verifier and then the second
	/// value pass through one keyed Rc4Cipher. The password matches only if the hash of the first
	/// 16 transformed verifier bytes equals the transformed second value byte for byte: 16 MD5
	/// bytes when Header.first &lt;= 1, 20 SHA-1 bytes above that.
	/// </summary>
	internal static bool VerifyPassword(DocumentRecord a, string b)
	{
		if (a.SheetTotal <= 0)
		{
			return false;
		}
		byte[] key, verifier, verifierHash, buffer, expected;
		if (a.Header.first <= 1)
		{
			key = DeriveKey(a.Header.first, 128u, a.FirstGuid, b);
			Rc4Cipher cipher = new Rc4Cipher();
			cipher.SetKey(key);
			verifier = cipher.Transform(a.SecondGuid);
			buffer = new byte[16];
			Array.Copy(verifier, buffer, buffer.Length);
			verifier = buffer;
			verifierHash = cipher.Transform(a.ThirdGuid);
			buffer = new byte[16];
			Array.Copy(verifierHash, buffer, buffer.Length);
			verifierHash = buffer;
			expected = CryptoHelper.ComputeMd5(verifier);
			for (int k = 0; k < verifierHash.Length; k++)
			{
				if (verifierHash[k] != expected[k])
				{
					return false;
				}
			}
			return true;
		}
		key = DeriveKey(a.Header.first, a.Table.Length, a.Index.Salt, b);
		Rc4Cipher rc4 = new Rc4Cipher();
		rc4.SetKey(key);
		verifier = rc4.Transform(a.Index.Nonce);
		buffer = new byte[16];
		Array.Copy(verifier, buffer, buffer.Length);
		verifier = buffer;
		verifierHash = rc4.Transform(a.Index.Payload);
		buffer = new byte[20];
		Array.Copy(verifierHash, buffer, buffer.Length);
		verifierHash = buffer;
		expected = CryptoHelper.ComputeSha1(verifier);
		for (int i = 0; i < verifierHash.Length; i++)
		{
			if (verifierHash[i] != expected[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The password hash is computed once, before the loop. The result is rounded up to whole
	/// blocks: 2500 input bytes give three blocks and 3072 output bytes, and the last block carries
	/// 452 data bytes and 572 zeros through the cipher. An empty f gives an empty result.
	/// </summary>
	internal static byte[] ProcessPayload(ushort a, uint b, byte[] c, string d, byte[] f)
	{
		int blockSize = 1024;
		int blockCount = (int)Math.Ceiling(f.Length / (double)blockSize);
		byte[] result = new byte[blockSize * blockCount];
		byte[] hash, key, data;
		if (a > 1)
		{
			byte[] salt;
			if (c.Length > 16)
			{
				salt = new byte[16];
				Array.Copy(c, salt, 16);
			}
			else
			{
				salt = c;
			}
			hash = CryptoHelper.Sha1WithPassword(salt, d);
			for (int p = 0; p < blockCount; p++)
			{
				byte[] blockHash = CryptoHelper.Sha1AppendedInt(hash, p);
				key = new byte[16];
				Array.Copy(blockHash, key, (int)(b / 8u));
				data = new byte[blockSize];
				if (p < blockCount - 1)
				{
					Array.Copy(f, p * blockSize, data, 0, blockSize);
				}
				else
				{
					Array.Copy(f, p * blockSize, data, 0, f.Length - p * blockSize);
				}
				data = Rc4Cipher.TransformWithKey(key, data);
				Array.Copy(data, 0, result, p * blockSize, blockSize);
			}
			return result;
		}
		hash = CryptoHelper.HashUnicodeMd5(d);
		byte[] truncated = new byte[21];
		Array.Copy(hash, truncated, 5);
		Array.Copy(c, 0, truncated, 5, 16);
		byte[] repeated = new byte[336];
		for (int w = 0; w < 16; w++)
		{
			Array.Copy(truncated, 0, repeated, w * 21, 21);
		}
		hash = CryptoHelper.ComputeMd5(repeated);
		truncated = new byte[5];
		Array.Copy(hash, truncated, 5);
		for (int x = 0; x < blockCount; x++)
		{
			byte[] blockHash = CryptoHelper.Md5AppendedInt(truncated, x);
			key = new byte[16];
			Array.Copy(blockHash, key, 16);
			data = new byte[blockSize];
			if (x < blockCount - 1)
			{
				Array.Copy(f, x * blockSize, data, 0, blockSize);
			}
			else
			{
				Array.Copy(f, x * blockSize, data, 0, f.Length - x * blockSize);
			}
			data = Rc4Cipher.TransformWithKey(key, data);
			Array.Copy(data, 0, result, x * blockSize, blockSize);
		}
		return result;
	}

	internal static byte[] GenerateSalt()
	{
		byte[] a = new byte[16];
		using (RandomNumberGenerator b = RandomNumberGenerator.Create())
		{
			b.GetBytes(a);
		}
		return a;
	}
}
