using System;

/// <summary>
/// Thrown when a miter limit is set outside the range the shapes accept.
/// </summary>
internal class MiterLimitException : ArgumentOutOfRangeException
{
	public MiterLimitException()
	{
	}
}
