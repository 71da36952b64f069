/// <summary>
/// Base for all operands; each subclass constructor sets kind, which callers switch on.
/// </summary>
internal abstract class Operand
{
	protected ResizeAxis kind;

	public ResizeAxis Kind
	{
		get
		{
			return kind;
		}
	}

	public abstract Operand Clone();
}
