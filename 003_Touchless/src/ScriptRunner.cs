/*
 * Runs a script's items in order against a shared stack. Values and nested scripts are pushed
 * unevaluated, while each symbol goes with the stack to OperatorTable.Execute.
 */
using System;

static class ScriptRunner
{
    public static void CollectLeaves(OperandStack stack, Script script)
    {
        foreach (Operand item in script.Children)
        {
            switch (item.Type)
            {
                case ItemType.Boolean:
                case ItemType.Number:
                case ItemType.Script:
                    {
                        stack.Push(item);
                        break;
                    }

                // A type matching none of these cases is skipped.
                case ItemType.Symbol:
                    {
                        OperatorTable.Execute(stack, (item as SymbolNode).Symbol);
                        break;
                    }
            }
        }
    }
}
