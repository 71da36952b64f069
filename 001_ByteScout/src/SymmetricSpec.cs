/*
 * Describes a block cipher by block size, key size, name and chaining mode, and builds a
 * configured Rijndael instance from those values.
 */
using System.IO;
using System.Security.Cryptography;

internal class SymmetricSpec
{
  private int blockSize;
  private int keySize;
  private string algorithmName;
  private string mode;

  public int BlockSize
  {
    get
    {
      return this.blockSize;
    }
    set
    {
      this.blockSize = value;
    }
  }

  public int KeySize
  {
    get
    {
      return this.keySize;
    }
    set
    {
      this.keySize = value;
    }
  }

  public string AlgorithmName
  {
    get
    {
      return this.algorithmName;
    }
    set
    {
      this.algorithmName = value;
    }
  }

  public string Mode
  {
    get
    {
      return this.mode;
    }
    set
    {
      this.mode = value;
    }
  }

  public SymmetricSpec()
  {
  }

  public SymmetricSpec Clone()
  {
    return (SymmetricSpec) this.MemberwiseClone();
  }

  public SymmetricAlgorithm CreateAlgorithm()
  {
    Rijndael rijndael = Rijndael.Create();
    // Sizes are in bits, as Rijndael expects; an unsupported size throws from the Rijndael setter.
    rijndael.BlockSize = this.BlockSize;
    rijndael.KeySize = this.KeySize;
    // Without padding, any input to transforms from this algorithm must be a whole number of
    // blocks.
    rijndael.Padding = PaddingMode.None;
    // Only the exact strings ChainingModeCBC and ChainingModeCFB are accepted; any other value,
    // including null, throws InvalidDataException.
    if (this.Mode == "ChainingModeCBC")
      rijndael.Mode = CipherMode.CBC;
    else if (this.Mode == "ChainingModeCFB")
      rijndael.Mode = CipherMode.CFB;
    else
      throw new InvalidDataException("Unsupported cipher chaining mode.");
    return rijndael;
  }
}
