/// <summary>
/// ExpressionException subtype that only passes a caller-supplied message to its base.
/// </summary>
internal class ArgumentRangeException : ExpressionException
{
	public ArgumentRangeException(string message)
		: base(message)
	{
	}
}
