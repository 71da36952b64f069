using System;

/// <summary>
/// Thrown when a progress callback asks to stop a running job.
/// </summary>
internal class CancelledException : Exception
{
	public CancelledException()
	{
	}
}
