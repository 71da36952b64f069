/// <summary>
/// ExpressionException subtype that Clone throws for operator and procedure operands.
/// </summary>
internal class EvaluationException : ExpressionException
{
	public EvaluationException(string message)
		: base(message)
	{
	}
}
