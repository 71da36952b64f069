/// <summary>
/// Holds a key and an IV as byte arrays; Clone copies both arrays so the copy can be changed or
/// cleared without touching the original.
/// </summary>
internal class KeyMaterial
{
  private byte[] key;
  private byte[] iv;

  public byte[] Key
  {
    get
    {
      return this.key;
    }
    set
    {
      this.key = value;
    }
  }

  public byte[] Iv
  {
    get
    {
      return this.iv;
    }
    set
    {
      this.iv = value;
    }
  }

  public KeyMaterial()
  {
  }

  public KeyMaterial Clone()
  {
    return new KeyMaterial() { Key = (byte[]) this.Key.Clone(), Iv = (byte[]) this.Iv.Clone() };
  }
}
