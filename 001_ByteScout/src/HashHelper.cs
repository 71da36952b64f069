using System;
using System.Security.Cryptography;
using System.Text;

internal static class HashHelper
{
	[ThreadStatic]
	private static MD5 md5;

	public static string ComputeMd5Hex(string input)
	{
		StringBuilder StrBuilder = new StringBuilder();
		if (!string.IsNullOrEmpty(input))
		{
			MD5 md5Hash = md5;
			if (md5Hash == null)
			{
				md5Hash = MD5.Create();
				md5 = md5Hash;
			}

			byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(input));
			for (int i = 0; i < hash.Length; i++)
			{
				byte value = hash[i];
				StrBuilder.Append(value.ToString(ResourceStrings.DecodeString(gnu._jet, 59631)));
			}
		}

		return StrBuilder.ToString();
	}
}
