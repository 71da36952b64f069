/*
 * Holds a numeric operand as a Double, with a flag recording whether it came from an integer
 * literal.
 */
using System;

class NumberOperand : Operand
{
    private Double number;
    public Double Number
    {
        get { return this.number; }
        set { this.number = value; }
    }

    private Boolean isInteger;
    public Boolean IsInteger
    {
        get { return this.isInteger; }
        set { this.isInteger = value; }
    }

    public NumberOperand(Double number, Boolean isInteger)
    {
        this.itemType = ItemType.Number;

        this.isInteger = isInteger;
        this.number = number;
    }

    /// <summary>
    /// Clone copies both the value and the integer flag into a new operand.
    /// </summary>
    public override Operand Clone()
    {
        return new NumberOperand(this.number, this.isInteger);
    }
}
