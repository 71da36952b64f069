using System.IO;

internal class PdfName : PdfObject
{
  private readonly string name;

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

  public PdfName(string name)
  {
    this.name = name;
  }

  public string GetName()
  {
    return this.name;
  }

  public void Accept(WriteContext context)
  {
    PdfName.WriteName(context.output, this.name);
  }

  public PdfObject Clone()
  {
    return (PdfObject) new PdfName(this.name);
  }

  public override string ToString()
  {
    return this.name;
  }

  public void Visit(ResourceBuilder resources)
  {
  }

  public static void WriteName(Stream stream, string name)
  {
    stream.WriteByte((byte) 47);
    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(name);
    for (int index = 0; index < bytes.Length; ++index)
    {
      if (bytes[index] < (byte) 33 || bytes[index] == (byte) 35 || PdfLexer.IsDelimiter(bytes[index]))
      {
        stream.WriteByte((byte) 35);
        byte high = (byte) ((uint) bytes[index] / 16U);
        byte low = (byte) ((int) bytes[index] - (int) high * 16);
        if (high >= (byte) 10)
          high += (byte) 55;
        else
          high += (byte) 48;
        if (low >= (byte) 10)
          low += (byte) 55;
        else
          low += (byte) 48;
        stream.WriteByte(high);
        stream.WriteByte(low);
      }
      else
        stream.WriteByte(bytes[index]);
    }
  }
}
