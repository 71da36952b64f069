/// <summary>
/// Points to an object by number. Resolve looks the number up in the ResourceBuilder given at
/// construction. Clone is a shallow copy that shares that builder.
/// </summary>
internal class PdfReference : PdfObject
{
  private int objectNumber;
  private ResourceBuilder resources;

  public int Depth
  {
    get
    {
      return -1;
    }
    set
    {
    }
  }

  public int ObjectNumber
  {
    get
    {
      return this.objectNumber;
    }
  }

  public PdfReference(ResourceBuilder resources, int objectNumber)
  {
    this.resources = resources;
    this.objectNumber = objectNumber;
  }

  public PdfObject Resolve()
  {
    // Without a builder there is nothing to look up, so a fresh PdfNull is returned.
    if (this.resources != null)
      return this.resources.GetSegmentValue(this.objectNumber);
    return new PdfNull();
  }

  public PdfObject Clone()
  {
    return this.MemberwiseClone() as PdfObject;
  }

  public void Accept(WriteContext context)
  {
    // The number is written as ASCII digits followed by a fixed suffix. The output is never
    // encrypted, because it does not use context.filter.
    byte[] bytes = System.Text.Encoding.ASCII.GetBytes(this.objectNumber.ToString() + ResourceStrings.DecodeString("\x0005\x0003\x00020\x00010_ÝÊÈÎÍÛ", 63735));
    context.output.Write(bytes, 0, bytes.Length);
  }

  public override string ToString()
  {
    return this.objectNumber.ToString() + ResourceStrings.DecodeString("\x0005\x0001\x00010\x00010 ¸·ÇÎÜÎÛÖÀÆÎÍÀ", 62054);
  }

  public void Visit(ResourceBuilder resources)
  {
  }
}
