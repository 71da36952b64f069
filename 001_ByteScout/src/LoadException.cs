using System;

/// <summary>
/// Thrown when a document object is created from or given a value it cannot use (e.g. a missing dictionary).
/// </summary>
internal class LoadException : Exception
{
	public LoadException()
	{
	}

	public LoadException(string message)
		: base(message)
	{
	}
}
