/*
 * Describes a hash algorithm by name and expected size in bits, and builds a matching
 * HashAlgorithm, rejecting one whose size differs from the stored value.
 */
using System.IO;
using System.Security.Cryptography;

internal class HashSpec
{
  private int hashSize;
  private string hashName;

  public int HashSize
  {
    get
    {
      return this.hashSize;
    }
    set
    {
      this.hashSize = value;
    }
  }

  public string HashName
  {
    get
    {
      return this.hashName;
    }
    set
    {
      this.hashName = value;
    }
  }

  public HashSpec()
  {
  }

  public HashSpec Clone()
  {
    return (HashSpec) this.MemberwiseClone();
  }

  public HashAlgorithm CreateHash()
  {
    HashAlgorithm hashAlgorithm;
    // SHA256, SHA384 and SHA512 map to the managed classes; any other name is resolved through
    // HashAlgorithm.Create.
    switch (this.HashName)
    {
      case "SHA256":
        hashAlgorithm = new SHA256Managed();
        break;
      case "SHA384":
        hashAlgorithm = new SHA384Managed();
        break;
      case "SHA512":
        hashAlgorithm = new SHA512Managed();
        break;
      default:
        hashAlgorithm = HashAlgorithm.Create(this.HashName);
        break;
    }
    // HashSize is in bits, so a spec pairing SHA256 with 32 instead of 256 is rejected here.
    if (hashAlgorithm.HashSize != this.HashSize)
      throw new InvalidDataException("Hash size doesn't equal the size of the algorithm.");
    hashAlgorithm.Initialize();
    return hashAlgorithm;
  }
}
