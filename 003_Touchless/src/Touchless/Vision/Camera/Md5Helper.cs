/*
 * Returns the MD5 hash of a string as text, with one formatted chunk per hash byte, or an empty
 * string for null or empty input.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Touchless.Vision.Camera
{
	internal static class Md5Helper
	{
		public static string ComputeMd5Hex(string text)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (!string.IsNullOrEmpty(text))
			{
				if (Md5Helper.hasher == null)
				{
					Md5Helper.hasher = MD5.Create();
				}
				byte[] array = Md5Helper.hasher.ComputeHash(Encoding.Default.GetBytes(text));
				int num = 0;
				while (num < array.Length)
				{
					byte b = array[num];
					stringBuilder.Append(b.ToString(StringTable.bdnr(277745)));
					num++;
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Each thread gets its own MD5 instance, created on first use, because one shared instance
		/// cannot be used safely by several threads at once.
		/// </summary>
		[ThreadStatic]
		private static MD5 hasher;
	}
}
