/// <summary>
/// Operand wrapping a single bool with kind Boolean; Clone returns a new instance holding the same
/// value.
/// </summary>
internal class BooleanOperand : Operand
{
	private bool value;

	public bool Value
	{
		get
		{
			return value;
		}
		set
		{
			this.value = value;
		}
	}

	public BooleanOperand(bool value)
	{
		kind = ResizeAxis.Boolean;
		this.value = value;
	}

	public override Operand Clone()
	{
		return new BooleanOperand(value);
	}
}
