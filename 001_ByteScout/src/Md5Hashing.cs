/*
 * Returns a string's MD5 hash as uppercase hexadecimal, hashing the bytes of the platform's
 * default encoding with an MD5 instance that each thread creates once and reuses; null or empty
 * input gives an empty string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

internal static class Md5Hashing
{
    [ThreadStatic] private static MD5 md5;
    public static string ComputeMd5Hex(string name)
    {
        StringBuilder sb = new StringBuilder();

        if (!string.IsNullOrEmpty(name))
        {
            while (md5 == null)
            {
                md5 = MD5.Create();
            }

            byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(name))
            ;
            
            for (int index = 0; index < hash.Length; index++)
            {
                byte b = hash[index];
                // The interpolated format is "X2", two uppercase hex digits per byte, so the
                // 16-byte hash becomes 32 characters.
                sb.Append(b.ToString(
                    $"X{2}")
                );
            }
        }

        return sb.ToString();
    }
}
