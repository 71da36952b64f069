/// <summary>
/// ExpressionException subtype that Parse throws for malformed token sequences.
/// </summary>
internal class TokenException : ExpressionException
{
	public TokenException(string message)
		: base(message)
	{
	}
}
