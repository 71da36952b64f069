/*
 * Wraps a name string and writes it as a name token. Depth is fixed at -1 and its setter is
 * ignored, so names are never registered as segments. Visit does nothing.
 */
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
    return new PdfName(this.name);
  }

  public override string ToString()
  {
    return this.name;
  }

  public void Visit(ResourceBuilder resources)
  {
  }

  /// <summary>
  /// Writes a leading byte, then the UTF-8 bytes of the name. Bytes below 33, byte 35 and lexer
  /// delimiters are escaped as byte 35 followed by two uppercase hex digits. For example, byte 32
  /// gives high 2 and low 0, and is written as the escape byte, then '2', then '0'.
  /// </summary>
  public static void WriteName(Stream stream, string name)
  {
    stream.WriteByte(47);
    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(name);
    for (int index = 0; index < bytes.Length; ++index)
    {
      if (bytes[index] < 33 || bytes[index] == 35 || PdfLexer.IsDelimiter(bytes[index]))
      {
        stream.WriteByte(35);
        byte high = (byte) (bytes[index] / 16U);
        byte low = (byte) (bytes[index] - high * 16);
        // Adding 48 maps 0–9 to ASCII '0'–'9'. Adding 55 maps 10–15 to 'A'–'F'.
        if (high >= 10)
          high += 55;
        else
          high += 48;
        if (low >= 10)
          low += 55;
        else
          low += 48;
        stream.WriteByte(high);
        stream.WriteByte(low);
      }
      else
        stream.WriteByte(bytes[index]);
    }
  }
}
