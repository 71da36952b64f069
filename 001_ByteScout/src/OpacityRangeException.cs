using System;

/// <summary>
/// Thrown when an opacity is set outside 0..100.
/// </summary>
internal class OpacityRangeException : ArgumentOutOfRangeException
{
	public OpacityRangeException()
	{
	}
}
