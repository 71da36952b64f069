using System;

/// <summary>
/// Thrown when extraction, rendering or OCR cannot go on; the message tells why.
/// </summary>
internal class ControlException : Exception
{
	public ControlException(string message)
		: base(message)
	{
	}

	public ControlException(string message, Exception innerException)
		: base(message, innerException)
	{
	}
}
