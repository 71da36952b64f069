/// <summary>
/// Operand naming an operator by its symbol; the parser creates it for registered names, and Clone
/// throws instead of copying.
/// </summary>
internal class OperatorNode : Operand
{
	private string symbol;

	public string Symbol
	{
		get
		{
			return symbol;
		}
		set
		{
			symbol = value;
		}
	}

	public OperatorNode(string symbol)
	{
		kind = ResizeAxis.Operator;
		this.symbol = symbol;
	}

	public override Operand Clone()
	{
		throw new EvaluationException(ResourceStrings.DecodeString("", 60777));
	}
}
