/// <summary>
/// Holds a number as a double plus a flag for whether it was parsed from integer text; Clone copies
/// both values.
/// </summary>
internal class NumberOperand : Operand
{
	private double number;

	private bool isInteger;

	public double Number
	{
		get
		{
			return number;
		}
		set
		{
			number = value;
		}
	}

	public bool IsInteger
	{
		get
		{
			return isInteger;
		}
		set
		{
			isInteger = value;
		}
	}

	public NumberOperand(double number, bool isInteger)
	{
		kind = ResizeAxis.Number;
		this.isInteger = isInteger;
		this.number = number;
	}

	public override Operand Clone()
	{
		return new NumberOperand(number, isInteger);
	}
}
