/*
 * An operator name taken from the source, tagged ItemType.Symbol; ScriptRunner hands its Symbol to
 * OperatorTable, and Clone always throws.
 */
using System;

class SymbolNode : Operand
{
    private String symbol;
    public String Symbol
    {
        get { return this.symbol; }
        set { this.symbol = value; }
    }

    public SymbolNode(String symbol)
    {
        this.itemType = ItemType.Symbol;
        this.symbol = symbol;
    }

    public override Operand Clone()
    {
        throw new EvaluationException("Logic gate can not be cloned");
    }
}
