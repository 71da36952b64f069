/*
 * Returns the uppercase hex MD5 of a string's bytes in the system default encoding, or an empty
 * string for null or empty input.
 */
using System;
using System.Security.Cryptography;
using System.Text;

internal static class HashHelper2
{
	/// <summary>
	/// Each thread lazily creates its own MD5 instance, so concurrent callers never share one
	/// hasher.
	/// </summary>
	[ThreadStatic]
	private static MD5 _md5;

	public static string ComputeMd5Hex(string text)
	{
        StringBuilder sb = new StringBuilder();

        if (string.IsNullOrEmpty(text) == false)
		{
			if (_md5 == null)
				_md5 = MD5.Create();

			byte[] hash = _md5.ComputeHash(Encoding.Default.GetBytes(text));

			// Two hex digits per byte, so the 16-byte hash gives 32 characters.
			for (int i = 0; i < hash.Length; i++)
				sb.Append(hash[i].ToString("X2"));
		}

		return sb.ToString();
	}
}
