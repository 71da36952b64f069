using System.Collections;
using System.IO;

internal class PdfDocumentReader
{
  private string path;
  private string password;
  private PdfCatalog catalog;
  private PdfPage[] pages;

  public PdfCatalog Catalog
  {
    get
    {
      return this.catalog;
    }
  }

  public PdfPage[] Pages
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
    Pkcs12Store store = new Pkcs12Store((Stream) new FileStream(this.path, FileMode.Open, FileAccess.Read), this.password.ToCharArray());
    IEnumerator enumerator = store.Aliases.GetEnumerator();
    string alias = (string) null;
    while (enumerator.MoveNext())
    {
      alias = (string) enumerator.Current;
      if (store.IsKeyEntry(alias))
        break;
    }
    this.catalog = store.GetKey(alias).Key;
    X509CertificateEntry[] chain = store.GetCertificateChain(alias);
    this.pages = new PdfPage[chain.Length];
    for (int index = 0; index < chain.Length; ++index)
      this.pages[index] = chain[index].Certificate;
  }
}
