/*
 * Stands for the null object. Accept writes a fixed four-byte token straight to context.output,
 * with no buffering or encryption. Clone returns a new instance, and Depth stays at -1.
 */
using System.IO;

internal class PdfNull : PdfObject
{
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

  public void Accept(WriteContext context)
  {
    Stream output = context.output;
    output.WriteByte(110);
    output.WriteByte(117);
    output.WriteByte(108);
    output.WriteByte(108);
  }

  public override string ToString()
  {
    return ResourceStrings.DecodeString("\x0004\x0001\x00020\x00010â´½Ð", 62494);
  }

  public PdfObject Clone()
  {
    return new PdfNull();
  }

  public void Visit(ResourceBuilder resources)
  {
  }
}
