/*
 * Wraps a single Boolean as an operand tagged ItemType.Boolean, so it can sit on an operand stack
 * beside numbers.
 */
using System;

class BoolOperand : Operand
{
    private Boolean flag;
    public Boolean Flag
    {
        get { return this.flag; }
        set { this.flag = value; }
    }

    public BoolOperand(Boolean flag)
    {
        this.itemType = ItemType.Boolean;
        this.flag = flag;
    }

    public override Operand Clone()
    {
        return new BoolOperand(this.flag);
    }
}
