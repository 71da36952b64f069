/*
 * Holds the salt, verifier values and encrypted key of one key encryptor entry and converts it to
 * and from its XML element. ReadKeyEncryptor fills a KeyEncryptor and a KeyDerivationSpec together
 * through KeyEncryptorReadContext.HandleAttribute, checks the salt length and moves the reader
 * past the element so EncryptionInfo.ReadXml can continue its loop. WriteKeyEncryptor writes the
 * same attributes back, pairing each property with the attribute the reader stores it from, so
 * values survive a read and write cycle.
 */
using System;
using System.IO;
using System.Xml;

internal class KeyEncryptor
{
    /// <summary>
    /// The same string serves as the element namespace and as the uri that EncryptionInfo matches
    /// to choose this parser.
    /// </summary>
    private static string xmlns = ResourceStrings.DecodeString("", 60929);

    public static string KeyEncryptorUri
    {
        get { return xmlns; }
    }

    public byte[] VerifierHashInput
    {
        set
        {
            verifierHashInput = value;
        }
        get
        {
            return verifierHashInput;
        }
    }
    private byte[] verifierHashInput;

    public byte[] VerifierHashValue
    {
        set
        {
            verifierHashValue = value;
        }
        get
        {
            return verifierHashValue;
        }
    }
    private byte[] verifierHashValue;

    public byte[] EncryptedKeyValue
    {
        set
        {
            encryptedKeyValue = value;
        }
        get
        {
            return encryptedKeyValue;
        }
    }
    private byte[] encryptedKeyValue;

    public byte[] SaltValue
    {
        set
        {
            saltValue = value;
        }
        get
        {
            return saltValue;
        }
    }
    private byte[] saltValue;

    public byte[] ExtraData
    {
        set
        {
            extraData = value;
        }
        get
        {
            return extraData;
        }
    }
    private byte[] extraData;

    internal static KeyEncryptor ReadKeyEncryptor(XmlTextReader reader, out KeyDerivationSpec info)
    {
        // The derivation spec and its cipher and hash parts are created before reading so the
        // callback can set their properties directly.
        KeyEncryptorReadContext passReader = new KeyEncryptorReadContext();
        passReader.Encryptor = new KeyEncryptor();
        passReader.Params = new KeyDerivationSpec();
        passReader.Params.Cipher = new SymmetricSpec();
        passReader.Params.Hash = new HashSpec();

        CryptoHelper3.ReadStartElement(reader, xmlns, ResourceStrings.DecodeString("", 62021));
        // Attributes of the element are offered to HandleAttribute, which fills both the encryptor
        // and the derivation spec.
        CryptoHelper3.ReadAttributes(reader, 12, new CryptoHelper3.AttributeHandler(passReader.HandleAttribute));

        // saltSize is stored in Params.Iterations and must equal the decoded salt length; for
        // example saltSize 16 with a 16-byte salt passes, and a mismatch throws.
        if (passReader.Params.Iterations != passReader.Encryptor.SaltValue.Length)
        {
            throw new InvalidDataException(ResourceStrings.DecodeString("", 63317));
        }

        // An element with content takes one extra read to get past it before the final advance.
        if (!reader.IsEmptyElement)
        {
            CryptoHelper3.ReadNode(reader);
        }
        CryptoHelper3.ReadNode(reader);     // Advance to next element

        info = passReader.Params;
        return passReader.Encryptor;
    }

    /// <summary>
    /// Throws if any of the four byte arrays is null, since Convert.ToBase64String rejects null.
    /// </summary>
    public static void WriteKeyEncryptor(XmlTextWriter writer, KeyDerivationSpec info, KeyEncryptor msoPass)
    {
        writer.WriteStartElement(ResourceStrings.DecodeString("", 59341), xmlns);
        // spinCount comes from SaltSize and saltSize from Iterations, the same pairing
        // HandleAttribute uses when reading, so each value returns to the property it came from.
        writer.WriteAttributeString(NameToken.spinCount.ToString(), info.SaltSize.ToString());
        writer.WriteAttributeString(NameToken.saltSize.ToString(), info.Iterations.ToString());
        // Block and hash sizes are written in bytes, so a 512-bit hash is written as 64 and read
        // back as 512.
        writer.WriteAttributeString(NameToken.blockSize.ToString(), (info.Cipher.BlockSize / 8).ToString());
        writer.WriteAttributeString(NameToken.keyBits.ToString(), info.Cipher.KeySize.ToString());
        writer.WriteAttributeString(NameToken.cipherAlgorithm.ToString(), info.Cipher.AlgorithmName);
        writer.WriteAttributeString(NameToken.cipherChaining.ToString(), info.Cipher.Mode);
        writer.WriteAttributeString(NameToken.hashAlgorithm.ToString(), info.Hash.HashName);
        writer.WriteAttributeString(NameToken.hashSize.ToString(), (info.Hash.HashSize / 8).ToString());
        // Base64 without line breaks keeps each value inside a single attribute.
        writer.WriteAttributeString(NameToken.saltValue.ToString(), System.Convert.ToBase64String(msoPass.SaltValue, Base64FormattingOptions.None));
        writer.WriteAttributeString(NameToken.encryptedVerifierHashInput.ToString(), System.Convert.ToBase64String(msoPass.VerifierHashInput, Base64FormattingOptions.None));
        writer.WriteAttributeString(NameToken.encryptedVerifierHashValue.ToString(), System.Convert.ToBase64String(msoPass.VerifierHashValue, Base64FormattingOptions.None));
        writer.WriteAttributeString(NameToken.encryptedKeyValue.ToString(), System.Convert.ToBase64String(msoPass.EncryptedKeyValue, Base64FormattingOptions.None));
        writer.WriteEndElement();
    }

    private sealed class KeyEncryptorReadContext
    {
        public KeyDerivationSpec Params;
        public KeyEncryptor Encryptor;

        /// <summary>
        /// Stores each recognised attribute and returns true, and returns false for any other
        /// token.
        /// </summary>
        internal bool HandleAttribute(NameToken token, string value)
        {
            switch (token)
            {
                case NameToken.spinCount:
                    Params.SaltSize = int.Parse(value);
                    return true;
                case NameToken.saltSize:
                    Params.Iterations = int.Parse(value);
                    return true;
                case NameToken.blockSize:
                    // The element gives bytes, while the spec keeps bits.
                    Params.Cipher.BlockSize = int.Parse(value) * 8;
                    return true;
                case NameToken.keyBits:
                    Params.Cipher.KeySize = int.Parse(value);
                    return true;
                case NameToken.hashSize:
                    Params.Hash.HashSize = int.Parse(value) * 8;
                    return true;
                case NameToken.cipherAlgorithm:
                    Params.Cipher.AlgorithmName = value;
                    return true;
                case NameToken.cipherChaining:
                    Params.Cipher.Mode = value;
                    return true;
                case NameToken.hashAlgorithm:
                    Params.Hash.HashName = value;
                    return true;
                case NameToken.saltValue:
                    Encryptor.SaltValue = System.Convert.FromBase64String(value);
                    return true;
                case NameToken.encryptedVerifierHashInput:
                    Encryptor.VerifierHashInput = System.Convert.FromBase64String(value);
                    return true;
                case NameToken.encryptedVerifierHashValue:
                    Encryptor.VerifierHashValue = System.Convert.FromBase64String(value);
                    return true;
                case NameToken.encryptedKeyValue:
                    Encryptor.EncryptedKeyValue = System.Convert.FromBase64String(value);
                    return true;
                default:
                    return false;
            }
        }
    }
}
