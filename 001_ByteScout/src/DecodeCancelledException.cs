using System;

/// <summary>
/// Thrown by a row decoder when its time is up or the scan was cancelled.
/// </summary>
internal class DecodeCancelledException : Exception
{
    public DecodeCancelledException()
    {
    }
}
