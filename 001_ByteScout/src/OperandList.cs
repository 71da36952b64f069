/*
 * Collects the operands of a list operator into one flat ArrayList that AggregateOperation and
 * CombineOperation then consume.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

internal class OperandList : BinaryOperatorToken
{
    System.Collections.ArrayList items = new System.Collections.ArrayList();
    internal OperandList(byte[] data, ushort offset) : base(data, offset) { }
    internal OperandList() : base(0x10) { tagValue = 9; }

    public System.Collections.ArrayList Items
    {
        get { return items; }
    }

    /// <summary>
    /// Appends left then right, flattening nested lists, and returns this instance: (A, B) with C
    /// gives [A, B, C]. Items keep accumulating if the same instance is evaluated again.
    /// </summary>
    internal override object Evaluate(object left, object right, Cell cell)
    {
        if (left is OperandList)
        {
            items.AddRange(((OperandList)left).items);
        }
        else
        {
            items.Add(left);
        }
        if (right is OperandList)
        {
            items.AddRange(((OperandList)right).items);
        }
        else
        {
            items.Add(right);
        }
        return this;
    }

    public override string ToString()
    {
        return ResourceStrings.DecodeString("iAash", 57813);
    }

    public override string ToString(System.Globalization.CultureInfo Locale)
    {
        // Uses the culture's list separator, for example a comma for en-US.
        return Locale.TextInfo.ListSeparator;
    }
}
