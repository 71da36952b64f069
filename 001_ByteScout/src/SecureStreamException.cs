/*
 * IOException subtype with an optional message, so handlers catching IOException also catch it.
 */
using System.IO;

internal class SecureStreamException : IOException
{
  public SecureStreamException()
  {
  }

  public SecureStreamException(string message)
    : base(message)
  {
  }
}
