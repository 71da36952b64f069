/// <summary>
/// ExpressionException subtype that only forwards its message to the base.
/// </summary>
internal class DomainException : ExpressionException
{
	public DomainException(string message)
		: base(message)
	{
	}
}
