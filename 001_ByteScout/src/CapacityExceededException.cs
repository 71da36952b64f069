/// <summary>
/// ExpressionException subtype whose parameterless constructor supplies a fixed message from
/// ResourceStrings.
/// </summary>
internal class CapacityExceededException : ExpressionException
{
	public CapacityExceededException()
		: base(ResourceStrings.DecodeString("", 57998))
	{
	}
}
