using System;

/// <summary>
/// Thrown by the deflate encoder when the count of input bytes no longer fits the gzip trailer.
/// </summary>
internal class OutputOverflowException : Exception
{
    public OutputOverflowException(string message)
        : base(message)
    {
    }
}
