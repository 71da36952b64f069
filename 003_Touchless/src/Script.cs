/*
 * A parsed brace block, tagged ItemType.Script, whose Children keep its items in source order.
 */
using System.Collections.Generic;

class Script : Operand
{
    private List<Operand> children;
    public List<Operand> Children
    {
        get { return this.children; }
        set { this.children = value; }
    }

    public Script(List<Operand> children)
    {
        this.itemType = ItemType.Script;
        this.children = children;
    }

    /// <summary>
    /// Cloning a script always throws EvaluationException.
    /// </summary>
    public override Operand Clone()
    {
        throw new EvaluationException("Close expression can not be cloned");
    }
}
