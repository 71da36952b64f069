/*
 * Parses and rebuilds the encryption header found in the data buffer held by the sector-chain base
 * class, in one of two layouts chosen by the version pair at its start. For version 4.4 the bytes
 * after an 8-byte prefix are XML, and their attributes are copied into an ArchiveEntry (info) and
 * a RecordBlock (verifier). For any other version the header is binary: info starts at byte 12 and
 * verifier follows it. The parts constructor writes that binary layout into a new buffer. GetData
 * returns the raw buffer when there is one, or serializes info and verifier back to XML for
 * version 4.4.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using Bytescout.Spreadsheet;

/// <summary>
/// Internal. Represents the encryption info of an Office document (standard or agile).
/// </summary>
class EncryptedContainer : SectorChainStream
{
    #region Fields

    WordPair version;

    ResourceFlags flags;

    ArchiveEntry info;

    RecordBlock verifier;

    bool agile;

    #endregion

    #region Constructor

    /// <summary>
    /// Creates new instance of the EncryptedContainer class. Decodes the raw data.
    /// </summary>
    /// <param name="baseStream">Base data stream.</param>
    /// <param name="baseType">Sector chain of the stream.</param>
    /// <param name="headerOffset">Header offset.</param>
    /// <param name="dataOffset">Data (body) offset.</param>
    /// <param name="headerSize">Header size.</param>
    public EncryptedContainer(Stream baseStream, ISectorChain baseType, uint headerOffset, uint dataOffset, uint headerSize)
        : base(baseStream, baseType, headerOffset, dataOffset)
    {
        // The version pair comes from the first bytes of the header, and a value of 4.4 selects
        // the XML branch below.
        version = new WordPair(data, 0);

        // Flags are the 32-bit value at byte offset 4, just after the version pair.
        flags = new ResourceFlags(BitConverter.ToUInt32(data, 4));

        if (version.first == 4 && version.second == 4)
        {
            info = new ArchiveEntry(ResourceStrings.DecodeString("", 61067));
            verifier = new RecordBlock(Level3.RsaAes);

            agile = true;

            // Encryption Info for Agile Encryption
            // http://msdn.microsoft.com/en-us/library/cc313172(v=office.12).aspx
            string encryptionInfoXml = System.Text.Encoding.ASCII.GetString(data, 8, (int)headerSize - 8);

            // The XML text is the headerSize - 8 ASCII bytes that follow the version and flags;
            // for example, headerSize 500 yields 492 characters. With XmlResolver cleared, LoadXml
            // does not fetch external DTDs or entities.
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(encryptionInfoXml);

            // XPath 1.0 cannot match default-namespace elements without a prefix, so "p" is bound
            // to the encryption namespace for the queries below.
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("p", "http://schemas.microsoft.com/office/2006/encryption");
            nsmgr.AddNamespace("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");

            var keyData = doc.DocumentElement.SelectSingleNode("p:keyData", nsmgr);

            if (keyData == null || keyData.Attributes.Count == 0)
                throw new SpreadsheetProtectionException("Malformed header XML");

            info.Scratch = Convert.FromBase64String(keyData.Attributes["saltValue"].InnerText);
            info.Slot = int.Parse(keyData.Attributes["blockSize"].InnerText);

            // Only the first keyEncryptor is read, and local-name() matches encryptedKey whatever
            // namespace prefix it carries.
            var encryptedKey = doc.DocumentElement.SelectSingleNode("p:keyEncryptors/p:keyEncryptor/*[local-name()='encryptedKey']", nsmgr);

            if (encryptedKey == null || encryptedKey.Attributes.Count == 0)
                throw new SpreadsheetProtectionException("Malformed header XML");

            var encryptedKeyAttrs = encryptedKey.Attributes;

            info.Length = uint.Parse(encryptedKeyAttrs["keyBits"].InnerText);

            string cipherModeStr = encryptedKeyAttrs["cipherChaining"].InnerText;
            // Only the CBC and CFB chaining names are accepted; any other value rejects the
            // header.
            switch (cipherModeStr)
            {
                case "ChainingModeCBC":
                    info.Mode = CipherMode.CBC;
                    break;
                case "ChainingModeCFB":
                    info.Mode = CipherMode.CFB;
                    break;
                default:
                    throw new SpreadsheetProtectionException("Malformed header XML");
            }

            string cipherAlgo = encryptedKeyAttrs["cipherAlgorithm"].InnerText;
            // The cipher algorithm must equal one decoded resource string, otherwise the header is
            // rejected.
            if (cipherAlgo != ResourceStrings.DecodeString("", 60054))
                throw new SpreadsheetProtectionException("Malformed header XML");

            info.Block = Level3.RsaAes;

            string keyBits = encryptedKeyAttrs["keyBits"].InnerText;
            // The keyBits text picks the key kind by comparison with three decoded strings, and
            // anything else throws.
            if (keyBits == ResourceStrings.DecodeString("", 63582))
                info.Kind = Tag2.Aes128;
            else if (keyBits == ResourceStrings.DecodeString("", 57678))
                info.Kind = Tag2.Aes192;
            else if (keyBits == ResourceStrings.DecodeString("", 60519))
                info.Kind = Tag2.Aes256;
            else
                throw new SpreadsheetProtectionException("Malformed header XML");

            // The attribute name here is a decoded resource string as well, and its value picks
            // the hash state.
            string hashAlgo = encryptedKeyAttrs[ResourceStrings.DecodeString("", 60717)].InnerText;
            if (hashAlgo == ResourceStrings.DecodeString("", 62604))
                info.State = Flag2Set.Sha1;
            else if (hashAlgo == ResourceStrings.DecodeString("", 63316))
                info.State = Flag2Set.Sha256;
            else if (hashAlgo == ResourceStrings.DecodeString("", 62563))
                info.State = Flag2Set.Sha512;
            else
                throw new SpreadsheetProtectionException("Malformed header XML");

            // The verifier's numeric fields are parsed with int.Parse or uint.Parse, which throw
            // on missing digits or overflow.
            verifier.Count = int.Parse(encryptedKeyAttrs["blockSize"].InnerText);
            verifier.MaxEntries = uint.Parse(encryptedKeyAttrs[ResourceStrings.DecodeString("", 59773)].InnerText);
            verifier.Tag = uint.Parse(encryptedKeyAttrs["hashSize"].InnerText);
            verifier.Timestamp = uint.Parse(encryptedKeyAttrs[ResourceStrings.DecodeString("", 57935)].InnerText);

            // Each binary field is base64 text, and Convert.FromBase64String throws
            // FormatException on malformed input.
            verifier.Salt = Convert.FromBase64String(encryptedKeyAttrs["saltValue"].InnerText);
            verifier.Payload = Convert.FromBase64String(encryptedKeyAttrs["encryptedVerifierHashValue"].InnerText);
            verifier.Nonce = Convert.FromBase64String(encryptedKeyAttrs["encryptedVerifierHashInput"].InnerText);
            verifier.Scratch = Convert.FromBase64String(encryptedKeyAttrs["encryptedKeyValue"].InnerText);
            // Returning here skips the binary parse, which would misread the XML bytes.
            return;
        }

        // In the binary layout, info starts after the 12-byte prefix and the verifier starts
        // InfoLength bytes later. For example, InfoLength 54 puts the verifier at byte 66.
        info = new ArchiveEntry(data, 12);
        verifier = new RecordBlock(data, 12 + (int)InfoLength, info.Block);
    }

    /// <summary>
    /// Create an instance of the EncryptedContainer class from parts.
    /// </summary>
    /// <param name="versionPair">Version of the encryption info.</param>
    /// <param name="flagSet">Encryption flags.</param>
    /// <param name="infoEntry">Encryption info.</param>
    /// <param name="verifierBlock">Encryption verifier.</param>
    public EncryptedContainer(WordPair versionPair, ResourceFlags flagSet,
        ArchiveEntry infoEntry, RecordBlock verifierBlock)
    {
        // Objects built from parts are always non-agile and hold the binary layout.
        agile = false;

        version = versionPair;
        flags = flagSet;
        info = infoEntry;
        verifier = verifierBlock;

        // The info block is 32 fixed bytes plus the name as two-byte characters plus a two-byte
        // terminator. A 10-character name gives 32 + 20 + 2 = 54.
        int encryptionInfoLen = 32 + info.Name.Length * 2 + 2;
        // The verifier block is 60 bytes when info.Block is RsaFull and 72 otherwise. With the
        // 54-byte info above, the whole header is 12 + 54 + 72 = 138 bytes.
        int encryptionVerifierLen = info.Block == Level3.RsaFull ? 60 : 72;

        int encryptionHeaderLen = 12 + encryptionInfoLen + encryptionVerifierLen;

        data = new byte[encryptionHeaderLen];

        // Write encryption header

        BitConverter.GetBytes(version.first).CopyTo(data, 0);
        // These offsets (0, 2, 4, 8) are the ones the first constructor and InfoLength read back.
        BitConverter.GetBytes(version.second).CopyTo(data, 2);

        BitConverter.GetBytes(flags.Value).CopyTo(data, 4);
        // The info length is stored at byte 8 so InfoLength can later locate the verifier.
        BitConverter.GetBytes((uint)encryptionInfoLen).CopyTo(data, 8);

        // Write encryption info

        Buffer.BlockCopy(info.Data, info.Offset, data, 12, encryptionInfoLen);

        // Write encryption verifier
        Buffer.BlockCopy(verifier.Data, verifier.Offset, data, 12 + encryptionInfoLen, encryptionVerifierLen);
    }

    #endregion

    #region Properties

    /// <summary>
    /// True only when the header was parsed from XML.
    /// </summary>
    public bool IsAgile
    {
        get { return agile; }
    }

    public WordPair Header
    {
        get { return version; }
    }

    public ResourceFlags FileIdentity
    {
        get { return flags; }
    }

    public uint InfoLength
    {
        // Read from the buffer on every call; it is meaningful only for the binary layout, where
        // bytes 8 to 11 hold the info size.
        get { return BitConverter.ToUInt32(data, 8); }
    }

    public ArchiveEntry EncryptionInfo
    {
        get { return info; }
    }

    public RecordBlock EncryptionData
    {
        get { return verifier; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Non-4.4 headers defer to the base class. For 4.4, an existing buffer is returned as it is,
    /// and XML is generated only when data is null.
    /// </summary>
    public override byte[] GetData()
    {
        if (version.first != 4 || version.second != 4)
            return base.GetData();

        if (data != null)
            return data;

        StringWriter writer = new StringWriter();
        XmlTextWriter xml = new XmlTextWriter(writer);
        // Passing true marks the XML declaration standalone="yes".
        xml.WriteStartDocument(true);

        xml.WriteStartElement("encryption");
        // The encryption namespace becomes the default namespace, so unprefixed elements fall into
        // it, as the parser's "p:" queries expect.
        xml.WriteAttributeString("xmlns", "http://schemas.microsoft.com/office/2006/encryption");
        xml.WriteAttributeString("xmlns", "p", null, "http://schemas.microsoft.com/office/2006/keyEncryptor/password");
        xml.WriteAttributeString("xmlns", "mc", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");

        // keyData element attributes

        xml.WriteStartElement("keyData");
        // The keyData attributes come from verifier and info fields. Cipher and chaining are
        // written as fixed AES and CBC, whatever info.Mode holds.
        xml.WriteAttributeString("blockSize", verifier.Tag.ToString());
        xml.WriteAttributeString("saltSize", info.Slot.ToString());
        xml.WriteAttributeString("keyBits", info.Length.ToString());
        xml.WriteAttributeString("hashBits", verifier.Timestamp.ToString());

        xml.WriteAttributeString("cipherAlgorithm", "AES");
        xml.WriteAttributeString("cipherChaining", "ChainingModeCBC");
        // Hash state maps to its name, and any state other than SHA256 or SHA512 is written as
        // SHA1.
        switch (info.State)
        {
            case Flag2Set.Sha256:
                xml.WriteAttributeString("hashAlgorithm", "SHA256");
                break;
            case Flag2Set.Sha512:
                xml.WriteAttributeString("hashAlgorithm", "SHA512");
                break;
            default:
                xml.WriteAttributeString("hashAlgorithm", "SHA1");
                break;
        }
        xml.WriteAttributeString("saltValue", Convert.ToBase64String(info.Scratch));
        xml.WriteEndElement();

        // encryptedKey element attributes

        xml.WriteStartElement("keyEncryptors");
        xml.WriteStartElement("keyEncryptor");
        xml.WriteAttributeString("uri", "http://schemas.microsoft.com/office/2006/keyEncryptor/password");
        xml.WriteStartElement("encryptedKey");

        // The encryptedKey attributes mirror the names the parsing constructor reads, so the
        // output can be parsed back.
        xml.WriteAttributeString("spinCount", verifier.MaxEntries.ToString());
        xml.WriteAttributeString("blockSize", verifier.Tag.ToString());
        xml.WriteAttributeString("saltSize", verifier.Count.ToString());
        xml.WriteAttributeString("keyBits", info.Length.ToString());

        xml.WriteAttributeString("cipherAlgorithm", "AES");
        xml.WriteAttributeString("cipherChaining", "ChainingModeCBC");
        // Same hash mapping as keyData, with SHA1 as the fallback.
        switch (info.State)
        {
            case Flag2Set.Sha256:
                xml.WriteAttributeString("hashAlgorithm", "SHA256");
                break;
            case Flag2Set.Sha512:
                xml.WriteAttributeString("hashAlgorithm", "SHA512");
                break;
            default:
                xml.WriteAttributeString("hashAlgorithm", "SHA1");
                break;
        }
        xml.WriteAttributeString("saltValue", Convert.ToBase64String(verifier.Salt));

        xml.WriteAttributeString("encryptedVerifierHashInput", Convert.ToBase64String(verifier.Nonce));
        xml.WriteAttributeString("encryptedVerifierHashValue", Convert.ToBase64String(verifier.Payload));
        xml.WriteAttributeString("encryptedKeyValue", Convert.ToBase64String(verifier.Scratch));

        // Closes encryptedKey, keyEncryptor, keyEncryptors and encryption, in that order.
        xml.WriteEndElement();
        xml.WriteEndElement();
        xml.WriteEndElement();
        xml.WriteEndElement();

        // The XML string is returned as ASCII bytes, matching the ASCII decoding used when
        // parsing.
        return Encoding.ASCII.GetBytes(writer.ToString());
    }

    #endregion
}
