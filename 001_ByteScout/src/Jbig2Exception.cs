using System;

/// <summary>
/// Thrown when JBIG2 data cannot be decoded: damaged segments, or segment kinds and codings the
/// decoder does not handle.
/// </summary>
internal class Jbig2Exception : Exception
{
    public Jbig2Exception(string message) : base(message)
    {
    }
}
