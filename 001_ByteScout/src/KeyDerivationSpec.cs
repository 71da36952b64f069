/// <summary>
/// Groups key-derivation parameters, a hash spec, a cipher spec, an iteration count and a salt
/// size, as plain properties that default to null and zero.
/// </summary>
internal class KeyDerivationSpec
{
  private HashSpec hash;
  private SymmetricSpec cipher;
  private int iterations;
  private int saltSize;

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

  public int Iterations
  {
    get
    {
      return this.iterations;
    }
    set
    {
      this.iterations = value;
    }
  }

  public int SaltSize
  {
    get
    {
      return this.saltSize;
    }
    set
    {
      this.saltSize = value;
    }
  }

  public KeyDerivationSpec()
  {
  }
}
