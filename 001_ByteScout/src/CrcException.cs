using System;

/// <summary>
/// Thrown by the CRC-32 checksum when it is given no stream or no buffer to read.
/// </summary>
internal class CrcException : Exception
{
	public CrcException(string message) : base(message)
	{
	}
}
