using System;

/// <summary>
/// Thrown when a border effect intensity is set outside 0..2.
/// </summary>
internal class ValueRangeException : ArgumentOutOfRangeException
{
	public ValueRangeException()
	{
	}
}
