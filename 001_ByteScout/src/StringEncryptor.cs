/*
 * Encrypts a string with a password and decrypts it back. A key is derived with PBKDF2 from the
 * password and a random salt, and the UTF-8 text is encrypted with Rijndael using 256-bit blocks
 * in CBC mode with PKCS7 padding. The result is Base64 of salt, IV and ciphertext. Decrypt reads
 * that same layout, so both methods must keep matching sizes, iteration count and cipher settings.
 */
using System.Linq;
internal static class StringEncryptor
{
    private const int BlockSizeBits = 256;
    private const int Iterations = 1000;
    /// <summary>
    /// A new salt and IV are drawn on every call, so encrypting the same text with the same
    /// password gives different output each time.
    /// </summary>
    internal static string Encrypt(string txt, string pass)
        {
           
            byte[]
        salt
        = GenerateRandomBytes();


            // The IV is 32 bytes because it must equal the 256-bit block size.
            byte[]
        vector
        = GenerateRandomBytes();
            
            // Convert string to bytes
           
            byte[]
        textByte
        = System.Text.Encoding.UTF8.GetBytes(txt);

            // Create Rijndael
           
            byte[]
        keyByte
        = new
    System.Security.Cryptography.Rfc2898DeriveBytes(pass, salt, 1000
    ).GetBytes(32);
            using (System.Security.Cryptography.
    RijndaelManaged rijndael = new System.Security.Cryptography.
    RijndaelManaged())
            {
                // AES fixes the block at 128 bits, so a 256-bit block needs Rijndael rather than
                // Aes.
                rijndael.BlockSize = 256;
                rijndael.Mode = System.Security.Cryptography.
    CipherMode.CBC;
                rijndael.Padding = System.Security.Cryptography.
    PaddingMode.PKCS7;




                using (System.Security.Cryptography.
    ICryptoTransform encryptor = rijndael.CreateEncryptor(keyByte, 
        vector))
                {
                    using (System.IO.MemoryStream memory = new System.IO.
    MemoryStream())
                    {
                        using (System.Security.Cryptography.
    CryptoStream crypt = new System.Security.Cryptography.
    CryptoStream(memory, encryptor, System.Security.Cryptography.
        CryptoStreamMode.Write))
                        {
                            crypt.Write(textByte, 0, textByte.Length);
                            // FlushFinalBlock writes the padded final block; without it,
                            // memory.ToArray would miss the last block of ciphertext.
                            crypt.FlushFinalBlock();
                            // Empty text still pads to one 32-byte block, so the output is 32 + 32
                            // + 32 = 96 bytes, or 128 Base64 characters.
                            byte[]
        output
        =
    Enumerable.ToArray(Enumerable.Concat(Enumerable.ToArray(Enumerable.Concat(salt, vector)), memory.ToArray(
                            )));
                            memory.Close();
                            crypt.Close();
                            return System.Convert.ToBase64String(output);
                        }
                    }
                }
            }
        }
    /// <summary>
    /// Expects the Encrypt layout: bytes 0-31 are the salt, bytes 32-63 the IV, and the rest the
    /// ciphertext. The key is derived again from pass with that salt and the same 1000 iterations.
    /// </summary>
    internal static string Decrypt(string txt, string pass)
        {
                byte[]
            saltVectorCipher
            = System.Convert.FromBase64String(txt);






            byte[]
        salt
        = Enumerable.ToArray(Enumerable.Take(Enumerable.Skip(saltVectorCipher, 0), 32));


            byte[]
        vector
        = Enumerable.ToArray(Enumerable.Take(Enumerable.Skip(saltVectorCipher, 32), 32));


            byte[]
        ciphertextBytes
        = Enumerable.ToArray(Enumerable.Take(Enumerable.Skip(saltVectorCipher, 64), 
        saltVectorCipher.Length - 64));                                                                 // Strip out the ciphertext

            // Create Rijndael
            
            byte[]
        keyBytes
        = new
    System.Security.Cryptography.Rfc2898DeriveBytes(pass, salt, 1000
    ).GetBytes(32);
            using (System.Security.Cryptography.
    RijndaelManaged rijndael = new System.Security.Cryptography.
    RijndaelManaged())
            {
                rijndael.BlockSize = 256;
                rijndael.Mode = System.Security.Cryptography.
    CipherMode.CBC;                                                             // These two parameters (CBC and PKC5 7) are the .NET defaults
                rijndael.Padding = System.Security.Cryptography.
    PaddingMode.PKCS7;
                using (System.Security.Cryptography.
    ICryptoTransform decryptor = rijndael.CreateDecryptor(keyBytes, 
        vector))
                {
                    using (System.IO.MemoryStream memory = new System.IO.
    MemoryStream(ciphertextBytes))
                    {
                        using (System.Security.Cryptography.
    CryptoStream crypt = new System.Security.Cryptography.
    CryptoStream(memory, decryptor, System.Security.Cryptography.
        CryptoStreamMode.Read))
                        {
                            // PKCS7 only adds bytes, so the plaintext never exceeds the ciphertext
                            // length and this buffer is large enough.
                            byte[]
        plainTextBytes
        = new byte[ciphertextBytes.Length];
                            // Read is repeated until the stream returns no more plaintext.
                            int byteCount = 0;
                            int read;
                            while ((read = crypt.Read(plainTextBytes, byteCount, 
        plainTextBytes.Length - byteCount)) > 0)
                                byteCount += read;
                            memory.Close();
                            crypt.Close();
                            // Only the first byteCount bytes are decoded, which drops the unused
                            // end of the buffer.
                            return System.Text.Encoding.UTF8.GetString(
                                plainTextBytes, 0, byteCount);
                        }
                    }
                }
            }
        }

            /// <summary>
            /// Fills 32 bytes from the cryptographic random generator; the result is used for both
            /// the salt and the IV.
            /// </summary>
            private static byte[] GenerateRandomBytes()
        {
            byte[]
        b
        = new byte[32];


            new
        System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(
                    b);
            return b;
        }
}
