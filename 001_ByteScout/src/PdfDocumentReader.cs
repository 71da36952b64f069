/*
 * Loads a PKCS#12 file with the given password and keeps one private key and its certificate
 * chain. The constructor calls Load right away, so both properties are filled once construction
 * returns. The alias loop stops at the first key entry. If no alias is a key entry, the loop ends
 * on the last alias enumerated.
 */
using System.Collections;
using System.IO;

internal class PdfDocumentReader
{
  private string path;
  private string password;
  private Org.BouncyCastle.Crypto.AsymmetricKeyParameter catalog;
  private Org.BouncyCastle.X509.X509Certificate[] pages;

  public Org.BouncyCastle.Crypto.AsymmetricKeyParameter Catalog
  {
    get
    {
      return this.catalog;
    }
  }

  public Org.BouncyCastle.X509.X509Certificate[] Pages
  {
    get
    {
      return this.pages;
    }
  }

  public PdfDocumentReader(string path, string password)
  {
    this.path = path;
    this.password = password;
    this.Load();
  }

  private void Load()
  {
    // The file stream opened here is passed straight to the store and is not closed in this
    // method.
    Org.BouncyCastle.Pkcs.Pkcs12Store store = new Org.BouncyCastle.Pkcs.Pkcs12Store(new FileStream(this.path, FileMode.Open, FileAccess.Read), this.password.ToCharArray());
    IEnumerator enumerator = store.Aliases.GetEnumerator();
    string alias = null;
    while (enumerator.MoveNext())
    {
      alias = (string) enumerator.Current;
      if (store.IsKeyEntry(alias))
        break;
    }
    this.catalog = store.GetKey(alias).Key;
    Org.BouncyCastle.Pkcs.X509CertificateEntry[] chain = store.GetCertificateChain(alias);
    // The chain is copied into a plain certificate array in the store's order, so Pages[0] is the
    // chain's first entry.
    this.pages = new Org.BouncyCastle.X509.X509Certificate[chain.Length];
    for (int index = 0; index < chain.Length; ++index)
      this.pages[index] = chain[index].Certificate;
  }
}
