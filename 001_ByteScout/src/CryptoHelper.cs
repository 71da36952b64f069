/*
 * Builds byte buffers from arrays, a UTF-16LE password or a 4-byte integer in machine byte order,
 * and hashes each with a fresh MD5, SHA-1 or SHA-512 instance. The Flag2Set overloads choose
 * SHA-512 only for Flag2Set.Sha512 and SHA-1 for every other value. Nothing is kept between calls.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

internal class CryptoHelper
{
	/// <summary>
	/// Each SHA family accepts two names, compared with case-sensitive equality; any other name
	/// throws SpreadsheetProtectionException with the name in its message.
	/// </summary>
	public static HashAlgorithm CreateHashAlgorithm(string a)
	{
		HashAlgorithm algorithm;
		if (a == ResourceStrings.DecodeString("", 61281) || a == ResourceStrings.DecodeString("", 60289))
		{
			algorithm = new SHA1Managed();
		}
		else if (a == ResourceStrings.DecodeString("", 60052) || a == ResourceStrings.DecodeString("", 59207))
		{
			algorithm = new SHA256Managed();
		}
		else if (a == ResourceStrings.DecodeString("", 62212) || a == ResourceStrings.DecodeString("", 59227))
		{
			algorithm = new SHA384Managed();
		}
		else if (a == ResourceStrings.DecodeString("", 57691) || a == ResourceStrings.DecodeString("", 60517))
		{
			algorithm = new SHA512Managed();
		}
		else
		{
			throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(string.Format(ResourceStrings.DecodeString("", 59627), a));
		}
		algorithm.Initialize();
		return algorithm;
	}

	public static byte[] HashConcatenated(byte[] a, byte[] b, Flag2Set c)
	{
		byte[] buffer = new byte[a.Length + b.Length];
		Array.Copy(a, buffer, a.Length);
		Array.Copy(b, 0, buffer, a.Length, b.Length);
		return ComputeHashByKind(buffer, c);
	}

	/// <summary>
	/// BitConverter gives the integer's bytes in machine order, which is little-endian on common
	/// platforms, so b = 1 appends 01 00 00 00.
	/// </summary>
	public static byte[] HashAppendedInt(byte[] a, int b, Flag2Set c)
	{
		byte[] buffer = new byte[a.Length + 4];
		Array.Copy(a, buffer, a.Length);
		Array.Copy(BitConverter.GetBytes(b), 0, buffer, a.Length, 4);
		return ComputeHashByKind(buffer, c);
	}

	/// <summary>
	/// The password adds two bytes per character, with no length prefix or terminator.
	/// </summary>
	public static byte[] HashWithPassword(byte[] a, string b, Flag2Set c)
	{
		return ComputeHashByKind(AppendPassword(a, b), c);
	}

	public static byte[] ComputeHashByKind(byte[] a, Flag2Set b)
	{
		if (b == Flag2Set.Sha512)
		{
			return ComputeSha512(a);
		}
		return ComputeSha1(a);
	}

	/// <summary>
	/// Like HashAppendedInt, but the integer comes first.
	/// </summary>
	public static byte[] HashPrependedInt(int a, byte[] b, Flag2Set c)
	{
		byte[] buffer = new byte[b.Length + 4];
		Array.Copy(BitConverter.GetBytes(a), buffer, 4);
		Array.Copy(b, 0, buffer, 4, b.Length);
		if (c == Flag2Set.Sha512)
		{
			return ComputeSha512(buffer);
		}
		return ComputeSha1(buffer);
	}

	public static byte[] HashUnicodeMd5(string a)
	{
		return ComputeMd5(Encoding.Unicode.GetBytes(a));
	}

	public static byte[] Md5AppendedInt(byte[] a, int b)
	{
		byte[] buffer = new byte[a.Length + 4];
		Array.Copy(a, buffer, a.Length);
		Array.Copy(BitConverter.GetBytes(b), 0, buffer, a.Length, 4);
		return ComputeMd5(buffer);
	}

	public static byte[] ComputeMd5(byte[] a)
	{
		return MD5.Create().ComputeHash(a);
	}

	private static byte[] AppendPassword(byte[] a, string b)
	{
		byte[] passwordBytes = Encoding.Unicode.GetBytes(b);
		byte[] buffer = new byte[a.Length + passwordBytes.Length];
		Array.Copy(a, buffer, a.Length);
		Array.Copy(passwordBytes, 0, buffer, a.Length, passwordBytes.Length);
		return buffer;
	}

	public static byte[] Sha1WithPassword(byte[] a, string b)
	{
		return ComputeSha1(AppendPassword(a, b));
	}

	/// <summary>
	/// The buffer is fixed at 24 bytes, so b may hold at most 20; a shorter b leaves zero bytes at
	/// the end, and those are hashed too.
	/// </summary>
	public static byte[] Sha1PrependedInt(int a, byte[] b)
	{
		byte[] buffer = new byte[24];
		Array.Copy(BitConverter.GetBytes(a), buffer, 4);
		Array.Copy(b, 0, buffer, 4, b.Length);
		return ComputeSha1(buffer);
	}

	public static byte[] Sha1OfConcatenation(byte[] a, byte[] b)
	{
		byte[] buffer = new byte[a.Length + b.Length];
		Array.Copy(a, buffer, a.Length);
		Array.Copy(b, 0, buffer, a.Length, b.Length);
		return ComputeSha1(buffer);
	}

	/// <summary>
	/// A 20-byte a, such as a SHA-1 digest, fills the 24-byte buffer exactly, with the integer in
	/// bytes 20 to 23. A shorter a leaves trailing zeros that are hashed, and an a over 20 bytes
	/// makes the integer copy throw.
	/// </summary>
	public static byte[] Sha1AppendedInt(byte[] a, int b)
	{
		byte[] buffer = new byte[24];
		Array.Copy(a, buffer, a.Length);
		Array.Copy(BitConverter.GetBytes(b), 0, buffer, a.Length, 4);
		return ComputeSha1(buffer);
	}

	public static byte[] ComputeSha1(byte[] a)
	{
		return SHA1.Create().ComputeHash(a);
	}

	public static byte[] Sha512OfConcatenation(byte[] a, byte[] b)
	{
		byte[] buffer = new byte[a.Length + b.Length];
		Array.Copy(a, buffer, a.Length);
		Array.Copy(b, 0, buffer, a.Length, b.Length);
		return ComputeSha512(buffer);
	}

	public static byte[] ComputeSha512(byte[] a)
	{
		return SHA512.Create().ComputeHash(a);
	}
}
