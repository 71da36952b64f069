/*
 * Hashes text with MD5 and appends each digest byte, formatted, to the result; null or empty text
 * returns an empty string without hashing.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

// ReSharper disable once CheckNamespace

internal static class Md5Hasher3
{
	/// <summary>
	/// ThreadStatic gives each thread its own lazily created MD5 instance, so concurrent callers
	/// never share one.
	/// </summary>
	[ThreadStatic]
	private static MD5 md5;

	public static string ComputeMd5Hex(string text)
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (!string.IsNullOrEmpty(text))
		{
			MD5 md = Md5Hasher3.md5;
			if (md == null)
			{
				md = (Md5Hasher3.md5 = MD5.Create());
			}
			byte[] array = Md5Hasher3.md5.ComputeHash(Encoding.Default.GetBytes(text));
			for (int i = 0; i < array.Length; i++)
			{
				byte b = array[i];
				stringBuilder.Append(b.ToString(ResourceStrings.DecodeString("\uF294", 63124)));
			}
		}
		return stringBuilder.ToString();
	}
}
