/// <summary>
/// Runs a procedure's items in order against a stack: operators execute by symbol through
/// OperatorRegistry, and booleans, numbers and nested procedures are pushed uncopied.
/// </summary>
internal static class VariableOps
{
	public static void Flatten(OperandStack stack, VariableReference procedure)
	{
		foreach (Operand item in procedure.Items)
		{
			Operand operand = item;
			switch (operand.Kind)
			{
			default:
				continue;
			case ResizeAxis.Boolean:
			case ResizeAxis.Number:
			case ResizeAxis.Procedure:
				break;
			case ResizeAxis.Operator:
				OperatorRegistry.Execute(stack, (operand as OperatorNode).Symbol);
				continue;
			}
			stack.Push(operand);
		}
	}
}
