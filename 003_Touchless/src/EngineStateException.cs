using System;

/// <summary>
/// Thrown by a detector or decoder when its time budget has run out, so the scan stops.
/// </summary>
internal class EngineStateException : Exception
{
	public EngineStateException() : base("The scan ran out of time.")
	{
	}
}
