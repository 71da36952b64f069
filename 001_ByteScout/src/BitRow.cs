using System;

/// <summary>
/// One row (or column) of a black-and-white image: true marks a set (dark) cell.
/// </summary>
internal class BitRow
{
    private readonly bool[] bits;

    public BitRow(int length)
    {
        this.bits = new bool[length];
    }

    private BitRow(bool[] bits)
    {
        this.bits = bits;
    }

    public int Length
    {
        get
        {
            return this.bits.Length;
        }
    }

    public bool this[int index]
    {
        get
        {
            // Reads outside the row return false instead of throwing; row scans run one cell
            // past the end to close their last run.
            if (index < 0 || index >= this.bits.Length)
            {
                return false;
            }

            return this.bits[index];
        }
        set
        {
            this.bits[index] = value;
        }
    }

    public BitRow Clone()
    {
        return new BitRow((bool[])this.bits.Clone());
    }

    /// <summary>
    /// A copy read from the other end: cell i of the result is cell Length - 1 - i of this row.
    /// </summary>
    public BitRow Reverse()
    {
        bool[] reversed = new bool[this.bits.Length];
        for (int i = 0; i < reversed.Length; i++)
        {
            reversed[i] = this.bits[this.bits.Length - 1 - i];
        }
        return new BitRow(reversed);
    }
}
