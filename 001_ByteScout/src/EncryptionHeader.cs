/// <summary>
/// Holds the settings that describe an encrypted payload: a symmetric cipher spec, a hash spec, a
/// key-derivation spec and an integer version, each a plain read/write property with no validation.
/// </summary>
internal class EncryptionHeader
{
  private SymmetricSpec cipher;
  private HashSpec hash;
  private KeyDerivationSpec keyDerivation;
  private int version;

  public SymmetricSpec Cipher
  {
    get
    {
      return this.cipher;
    }
    set
    {
      this.cipher = value;
    }
  }

  public HashSpec Hash
  {
    get
    {
      return this.hash;
    }
    set
    {
      this.hash = value;
    }
  }

  public KeyDerivationSpec KeyDerivation
  {
    get
    {
      return this.keyDerivation;
    }
    set
    {
      this.keyDerivation = value;
    }
  }

  public int Version
  {
    get
    {
      return this.version;
    }
    set
    {
      this.version = value;
    }
  }

  public EncryptionHeader()
  {
  }
}
