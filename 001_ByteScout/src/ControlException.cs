using System;

/// <summary>
/// Thrown when an object of the document (a function, a form control, a box) is not in the form its
/// use requires; the message tells what was wrong.
/// </summary>
internal class ControlException : Exception
{
	public ControlException(string message)
		: base(message)
	{
	}
}
