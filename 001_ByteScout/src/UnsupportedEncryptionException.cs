using System;

/// <summary>
/// Thrown when a document is encrypted with a security handler, version or revision that is not supported.
/// </summary>
internal class UnsupportedEncryptionException : Exception
{
}
