using System;

/// <summary>
/// Thrown by a shape reader when its time is up or the scan was cancelled.
/// </summary>
internal class CancelledException2 : Exception
{
    public CancelledException2()
    {
    }
}
