using System;

/// <summary>
/// Thrown when a signed level (a sound volume or a balance) is set outside -1..1.
/// </summary>
internal class RangeException : ArgumentOutOfRangeException
{
	public RangeException()
	{
	}
}
