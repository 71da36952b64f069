/*
 * Holds the cipher and hash settings, salt, password state and integrity data for one encrypted
 * package, and turns them into a CryptoContext that drives decryption streams, transforms and
 * integrity sealing. An object comes either from a fresh header, which draws a random salt, or
 * from a stream parsed by EncryptionInfo.ReadCore. A loaded object needs SetPassword to succeed,
 * unless its PasswordVault already supplies a salt, before OpenDecryptStream, ComputeIntegrity or
 * VerifyIntegrity can run; those three throw while encKey is unset. Save and ExportParts rebuild
 * header and info objects from the same fields so they can be written back.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal class AgileEncryption
{
    /// <summary>
    /// Hash settings passed both to the CryptoContext and to SecretSealer.
    /// </summary>
    private HashSpec hmacKeyHash;
    private SymmetricSpec pkcInfo;
    /// <summary>
    /// Package-level salt; its length is written back as the header Version value.
    /// </summary>
    private byte[] saltValue;

    private PasswordVault msoPass;
    /// <summary>
    /// Stays null until a key context can be built, and every method that needs keys checks it
    /// first.
    /// </summary>
    private CryptoContext encKey;

    /// <summary>
    /// Integrity data, taken from the parsed stream or replaced by ComputeIntegrity.
    /// </summary>
    private KeyMaterial encHmac;

    public bool IsVerified
    {
        get { return msoPass.IsSet; }
    }

    public int BlockSizeBytes
    {
        // Cipher BlockSize is kept in bits, so a 128-bit block gives 16 here.
        get { return pkcInfo.BlockSize / 8; }
    }

    public static AgileEncryption LoadCore(System.IO.Stream stream, bool isHmacProtected)
    {
        EncryptionHeader header;
        EncryptionInfo agile = EncryptionInfo.ReadCore(stream, isHmacProtected, out header);
        return new AgileEncryption(header, agile);
    }

    public static AgileEncryption Load(System.IO.Stream stream)
    {
        return LoadCore(stream, true);
    }

    public AgileEncryption(EncryptionHeader header)
    {
        TraceLog.Enter(ResourceStrings.DecodeString("", 59038));
        this.pkcInfo = header.Cipher.Clone();
        this.hmacKeyHash = header.Hash.Clone();

        // header.Version gives the salt length in bytes, and Save writes that length back into
        // Version.
        this.saltValue = new byte[header.Version];
        RandomNumberGenerator.Create().GetBytes(this.saltValue);

        TraceLog.DumpBytes(ResourceStrings.DecodeString("", 62016), this.saltValue);

        this.msoPass = new PasswordVault(header);

        TraceLog.Leave();
    }

    internal AgileEncryption(EncryptionHeader header, EncryptionInfo agile)
    {
        this.pkcInfo = header.Cipher.Clone();
        this.hmacKeyHash = header.Hash.Clone();
        this.saltValue = agile.Salt;
        this.msoPass = new PasswordVault(header, agile.KeyData);

        this.encHmac = agile.HmacData;


        // When the vault already exposes a salt, the key context is built without a password, and
        // any later SetPassword call then throws.
        if (this.msoPass.Salt != null)
        {
            this.encKey = new CryptoContext(this.hmacKeyHash, this.pkcInfo, this.saltValue, this.msoPass.Salt);
        }
    }

    public bool SetPassword(string password)
    {
        // A key context can be set up only once per object.
        if (this.encKey != null)
        {
            throw new InvalidOperationException(ResourceStrings.DecodeString("", 60191));
        }

        // A rejected password leaves encKey null, so the caller can try another one.
        if (!this.msoPass.TryLoad(password))
        {
            return false;
        }

        // Setup encryption for the rest
        this.encKey = new CryptoContext(this.hmacKeyHash, this.pkcInfo, this.saltValue, this.msoPass.Salt);
        return true;
    }

    public void Save(System.IO.Stream stream)
    {
        EncryptionHeader info = new EncryptionHeader();
        info.Cipher = this.pkcInfo.Clone();
        info.Hash = this.hmacKeyHash.Clone();
        info.Version = this.saltValue.Length;

        EncryptionInfo agile = new EncryptionInfo();
        KeyMaterial encHmac = this.encHmac;
        // Integrity data is copied only when both its key and its value are present, so a
        // KeyMaterial without them is left out of the written info.
        if (encHmac != null && encHmac.Key != null && encHmac.Iv != null)
        {
            agile.HmacData = encHmac.Clone();
        }

        agile.Salt = this.saltValue;
        // The vault adds its own fields to both objects before they are written.
        this.msoPass.Export(info, agile);

        EncryptionInfo.Write(stream, info, agile);
    }

    public EncryptedStream OpenDecryptStream(System.IO.Stream stream)
    {
        if (this.encKey == null)
        {
            throw new InvalidOperationException(ResourceStrings.DecodeString("", 60121));
        }

        return new EncryptedStream(this.encKey, stream);
    }

    public void ComputeIntegrity(System.IO.Stream stream)
    {
        if (this.encKey == null)
        {
            throw new InvalidOperationException(ResourceStrings.DecodeString("", 59683));
        }

        // Replaces any integrity data loaded from the stream, and a later Save writes the new
        // data.
        this.encHmac = SecretSealer.Seal(this.encKey, this.hmacKeyHash, stream);
    }

    public bool VerifyIntegrity(System.IO.Stream stream)
    {
        if (this.encKey == null)
        {
            throw new InvalidOperationException(ResourceStrings.DecodeString("", 63440));
        }

        return this.encHmac == null || SecretSealer.Unseal(this.encKey, this.hmacKeyHash, this.encHmac, stream);
    }

    public ICryptoTransform CreateDecryptor()
    {
        return CryptoHelper3.CreateDecryptor(this.encKey, 0, 0);
    }

    public ICryptoTransform CreateEncryptor()
    {
        return CryptoHelper3.CreateEncryptor(this.encKey, 0, 0);
    }

    /// <summary>
    /// Builds the same header and info objects as Save but returns them instead of writing them to
    /// a stream.
    /// </summary>
    internal void ExportParts(out EncryptionHeader info, out EncryptionInfo agile)
    {
        info = new EncryptionHeader();
        info.Cipher = this.pkcInfo.Clone();
        info.Hash = this.hmacKeyHash.Clone();
        info.Version = this.saltValue.Length;

        agile = new EncryptionInfo();
        KeyMaterial encHmac = this.encHmac;

        if (encHmac != null && encHmac.Key != null && encHmac.Iv != null)
        {
            agile.HmacData = encHmac.Clone();
        }

        agile.Salt = this.saltValue;
        this.msoPass.Export(info, agile);
    }
}
