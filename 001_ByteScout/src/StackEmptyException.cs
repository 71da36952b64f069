/// <summary>
/// ExpressionException subtype that just passes its message to the base.
/// </summary>
internal class StackEmptyException : ExpressionException
{
	public StackEmptyException(string message)
		: base(message)
	{
	}
}
