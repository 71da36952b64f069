/*
 * Operand of kind Procedure holding an ordered operand list, which the parser fills and
 * VariableOps runs; Clone throws EvaluationException.
 */
using System.Collections.Generic;

internal class VariableReference : Operand
{
	private List<Operand> items;

	public List<Operand> Items
	{
		get
		{
			return items;
		}
		set
		{
			items = value;
		}
	}

	public VariableReference(List<Operand> items)
	{
		kind = ResizeAxis.Procedure;
		this.items = items;
	}

	public override Operand Clone()
	{
		throw new EvaluationException(ResourceStrings.DecodeString("", 62114));
	}
}
