/*
 * Reads and writes the encryption description, which is a binary prefix of two 16-bit version
 * fields and a 32-bit value followed by an XML document. ReadCore checks the prefix, then ReadXml
 * walks the elements in a fixed order: the root, the package attributes into an EncryptionHeader
 * and the salt, an optional integrity element, and a list of key encryptors, of which only one
 * whose uri equals KeyEncryptor.KeyEncryptorUri is parsed. The nested context classes receive
 * attribute tokens through CryptoHelper3.ReadAttributes callbacks and fill the shared header and
 * info objects. Write and WriteXml emit the same layout with a single key encryptor.
 */
using System;
using System.IO;

using System.Xml;

internal class EncryptionInfo
{
    /// <summary>
    /// Namespace used for every element this class reads or writes.
    /// </summary>
    private static string xmlns = ResourceStrings.DecodeString("", 58328);

    public byte[] Salt
    {
        get { return saltValue; }
        set { saltValue = value; }
    }
    private byte[] saltValue;

    public KeyMaterial HmacData
    {
        get { return hmacData; }
        set { hmacData = value; }
    }
    private KeyMaterial hmacData;
    public KeyEncryptor KeyData
    {
        get { return keyData; }
        set { keyData = value; }
    }
    private KeyEncryptor keyData;

    public static EncryptionInfo Read(System.IO.Stream stream, out EncryptionHeader header)
    {
        return ReadCore(stream, true, out header);
    }

    /// <summary>
    /// isHmacProtected decides whether an integrity element is expected between the package element
    /// and the key encryptors, and Read always expects it.
    /// </summary>
    public static EncryptionInfo ReadCore(System.IO.Stream stream, bool isHmacProtected, out EncryptionHeader header)
    {
        // Check version
        short value = CryptoHelper3.ReadInt16(stream);
        // Only 4 is accepted in either version field, and any other value throws before any XML is
        // read.
        switch (value)
        {
            case 4:
                break;
            default:
                throw new InvalidOperationException(ResourceStrings.DecodeString("", 62126));
        }

        // Check second version field
        value = CryptoHelper3.ReadInt16(stream);
        switch (value)
        {
            case 4:
                break;
            default:
                throw new InvalidOperationException(ResourceStrings.DecodeString("", 62126));
        }

        // Skip the 32-bit field before the XML
        CryptoHelper3.ReadUInt32(stream);


        // DTD processing is prohibited and no resolver is set, so the XML read from the rest of
        // the stream cannot pull in external entities.
        using (XmlTextReader reader = new XmlTextReader(stream))
        {
            reader.DtdProcessing = DtdProcessing.Prohibit;
            reader.XmlResolver = null;
            return ReadXml(reader, isHmacProtected, out header);
        }

    }

    private static EncryptionInfo ReadXml(XmlTextReader reader, bool isHmacProtected, out EncryptionHeader header)
    {
        // The context collects header and info values as attribute callbacks arrive; HmacData is
        // created up front so HandleHmacAttribute can fill it.
        HeaderReadContext infoReader = new HeaderReadContext();
        infoReader.Header = new EncryptionHeader();
        infoReader.Header.Cipher = new SymmetricSpec();
        infoReader.Header.Hash = new HashSpec();
        infoReader.Info = new EncryptionInfo();
        infoReader.Info.HmacData = new KeyMaterial();

        CryptoHelper3.ReadStartElement(reader, xmlns, ResourceStrings.DecodeString("", 62641));
        // Root attributes go to a handler that accepts none of them.
        CryptoHelper3.ReadAttributes(reader, 0, (token, text) => false);

        // package element
        CryptoHelper3.ReadStartElement(reader, xmlns, ResourceStrings.DecodeString("", 61182));
        CryptoHelper3.ReadAttributes(reader, 8, new CryptoHelper3.AttributeHandler(infoReader.HandleHeaderAttribute));
        // The saltSize attribute, stored in Header.Version, must match the decoded salt length;
        // for example saltSize 16 with a salt that decodes to 16 bytes passes, while 16 against 32
        // bytes throws.
        if (infoReader.Header.Version != infoReader.Info.Salt.Length)
        {
            throw new InvalidDataException(ResourceStrings.DecodeString("", 62750));
        }

        CryptoHelper3.ReadEndElement(reader);

        // When false, the integrity element is not read and HmacData stays the empty object made
        // above.
        if (isHmacProtected)
        {
            // dataIntegrity element
            CryptoHelper3.ReadStartElement(reader, xmlns, ResourceStrings.DecodeString("", 63562));
            CryptoHelper3.ReadAttributes(reader, 2, new CryptoHelper3.AttributeHandler(infoReader.HandleHmacAttribute));
            CryptoHelper3.ReadEndElement(reader);
        }

        // keyEncryptors
        CryptoHelper3.ReadStartElement(reader, xmlns, ResourceStrings.DecodeString("", 62801));
        CryptoHelper3.ReadAttributes(reader, 0, (token, text) => false);
        CryptoHelper3.ReadStartElement(reader, xmlns, ResourceStrings.DecodeString("", 60973));

        // Each pass handles one key encryptor child, and the loop ends when the node after a child
        // is an end element, which closes the container.
        for (; ; )
        {
            UriAttributeReader keReader = new UriAttributeReader();
            keReader.Uri = string.Empty;

            CryptoHelper3.ReadAttributes(reader, 1, new CryptoHelper3.AttributeHandler(keReader.HandleUri));

            // Uri starts empty, so a child without a uri attribute is rejected here.
            if (keReader.Uri.Length == 0)
            {
                throw new InvalidDataException(ResourceStrings.DecodeString("", 60184));
            }

            // Only the known uri is parsed, and if several children carry it, the last one
            // overwrites KeyData and KeyDerivation.
            if (keReader.Uri == KeyEncryptor.KeyEncryptorUri)
            {
                KeyDerivationSpec keyDerivation;
                infoReader.Info.KeyData = KeyEncryptor.ReadKeyEncryptor(reader, out keyDerivation);
                infoReader.Header.KeyDerivation = keyDerivation;
            }
            else
            {
                // Other encryptors are skipped node by node until an end element with the same
                // name in the namespace reported here, so their content is dropped and Write does
                // not reproduce it.
                string ns = reader.NamespaceURI;
                do
                {
                    CryptoHelper3.ReadNode(reader);
                }
                while (reader.NodeType != XmlNodeType.EndElement || reader.Name != ResourceStrings.DecodeString("", 60973) || reader.NamespaceURI != ns);
            }

            CryptoHelper3.ReadNode(reader);  // Finish off element

            if (reader.NodeType == XmlNodeType.EndElement)
            {
                break;
            }
        }

        // final read of end elements
        CryptoHelper3.ReadNode(reader);

        header = infoReader.Header;
        return infoReader.Info;
    }

    /// <summary>
    /// Writes the same binary prefix that ReadCore checks: 4 and 4, then 64 in the 32-bit field
    /// that ReadCore skips.
    /// </summary>
    public static void Write(System.IO.Stream stream, EncryptionHeader header, EncryptionInfo info)
    {

        // Write header
        CryptoHelper3.WriteInt16(stream, 4);
        CryptoHelper3.WriteInt16(stream, 4);
        CryptoHelper3.WriteInt32(stream, 64);

        using (XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8))
        {
            WriteXml(writer, header, info);
        }

    }

    public static void WriteXml(XmlTextWriter writer, EncryptionHeader header, EncryptionInfo info)
    {
        // write header
        writer.WriteStartDocument();
        writer.WriteStartElement("encryption", xmlns);

        // package
        writer.WriteStartElement(ResourceStrings.DecodeString("", 62378), xmlns);
        // Sizes are written in bytes and read back times eight, so a 128-bit block is written as
        // 16 and becomes 128 again in HandleHeaderAttribute, while keyBits stays in bits.
        writer.WriteAttributeString(NameToken.blockSize.ToString(), (header.Cipher.BlockSize / 8).ToString());
        // header.Version is written as saltSize, which matches the check in ReadXml against the
        // salt length.
        writer.WriteAttributeString(NameToken.saltSize.ToString(), header.Version.ToString());
        writer.WriteAttributeString(NameToken.keyBits.ToString(), header.Cipher.KeySize.ToString());
        writer.WriteAttributeString(NameToken.hashSize.ToString(), (header.Hash.HashSize / 8).ToString());
        writer.WriteAttributeString(NameToken.cipherAlgorithm.ToString(), header.Cipher.AlgorithmName);
        writer.WriteAttributeString(NameToken.cipherChaining.ToString(), header.Cipher.Mode);
        writer.WriteAttributeString(NameToken.hashAlgorithm.ToString(), header.Hash.HashName);
        writer.WriteAttributeString(NameToken.saltValue.ToString(), System.Convert.ToBase64String(info.Salt, Base64FormattingOptions.None));
        writer.WriteEndElement();

        // dataIntegrity
        if (info.HmacData != null)
        {
            writer.WriteStartElement(ResourceStrings.DecodeString("", 63168), xmlns);
            writer.WriteAttributeString(NameToken.encryptedHmacKey.ToString(), System.Convert.ToBase64String(info.HmacData.Key, Base64FormattingOptions.None));
            writer.WriteAttributeString(NameToken.encryptedHmacValue.ToString(), System.Convert.ToBase64String(info.HmacData.Iv, Base64FormattingOptions.None));
            writer.WriteEndElement();
        }
        // Opens the key encryptor container, whose single child carries KeyEncryptorUri, the uri
        // ReadXml parses.
        writer.WriteStartElement(ResourceStrings.DecodeString("", 57495), xmlns);

        // keyEncryptor
        writer.WriteStartElement(ResourceStrings.DecodeString("", 60115), xmlns);
        writer.WriteAttributeString(NameToken.uri.ToString(), KeyEncryptor.KeyEncryptorUri);

        KeyEncryptor.WriteKeyEncryptor(writer, header.KeyDerivation, info.KeyData);
        // Closes in turn the key encryptor child, the container and the root.
        writer.WriteEndElement();

        writer.WriteEndElement();
        writer.WriteEndElement();

        writer.WriteEndDocument();
        // Flushes before the using block in Write disposes the writer.
        writer.Flush();

    }

    /// <summary>
    /// Callback target for the package and integrity attributes, returning true for a token it
    /// stored and false otherwise.
    /// </summary>
    private sealed class HeaderReadContext
    {
        public EncryptionHeader Header;
        public EncryptionInfo Info;

        internal bool HandleHeaderAttribute(NameToken token, string value)
        {
            switch (token)
            {
                case NameToken.blockSize:
                    // int.Parse throws on non-numeric or out-of-range text, which stops the read.
                    Header.Cipher.BlockSize = int.Parse(value) * 8;
                    return true;
                case NameToken.keyBits:
                    Header.Cipher.KeySize = int.Parse(value);
                    return true;
                case NameToken.hashSize:
                    Header.Hash.HashSize = int.Parse(value) * 8;
                    return true;
                case NameToken.cipherAlgorithm:
                    Header.Cipher.AlgorithmName = value;
                    return true;
                case NameToken.cipherChaining:
                    Header.Cipher.Mode = value;
                    return true;
                case NameToken.hashAlgorithm:
                    Header.Hash.HashName = value;
                    return true;
                case NameToken.saltSize:
                    // saltSize is kept in Header.Version, and AgileEncryption uses that value as
                    // the salt length.
                    Header.Version = int.Parse(value);
                    return true;
                case NameToken.saltValue:
                    Info.Salt = System.Convert.FromBase64String(value);
                    return true;
                default:
                    return false;
            }
        }

        internal bool HandleHmacAttribute(NameToken token, string value)
        {
            if (token == NameToken.encryptedHmacKey)
            {
                Info.HmacData.Key = System.Convert.FromBase64String(value);
                return true;
            }

            if (token == NameToken.encryptedHmacValue)
            {
                Info.HmacData.Iv = System.Convert.FromBase64String(value);
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Collects only the uri attribute of a key encryptor child.
    /// </summary>
    private sealed class UriAttributeReader
    {
        public string Uri;

        internal bool HandleUri(NameToken token, string value)
        {
            if (token != NameToken.uri)
            {
                return false;
            }

            Uri = value;
            return true;
        }
    }
}
