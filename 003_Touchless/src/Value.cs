/*
 * Holds decoded symbol data as small value objects: text, raw bytes, number arrays, encoded bytes,
 * and structural tokens. Each subclass reports a ValueKind and its own string form, and most of
 * that text comes from StringTable. Subclasses that override IsEqualTo require the exact same
 * runtime type, then the base kind check, then equal content. The array helpers treat two nulls or
 * the same reference as equal.
 */
using System;
using System.Text;

/// <summary>
/// Base class for a decoded piece of symbol data.
/// </summary>
internal abstract class Value
{
    public abstract ValueKind Type { get; }

    public abstract override string ToString();

    /// <summary>
    /// Determines whether the other value is of the same kind.
    /// </summary>
    public virtual bool IsEqualTo(Value other)
    {
        // Throws if other is null. Classes that keep this check, such as the tokens, NumberValue
        // and PackedValue, compare equal to one another because they all report Symbol.
        return other.Type == Type;
    }

    protected bool IntArraysEqual(int[] first, int[] second)
    {
        if (first == second)
            return true;
        if (first == null || second == null)
            return false;
        if (first.Length != second.Length)
            return false;
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
                return false;
        }
        return true;
    }

    protected bool ByteArraysEqual(byte[] first, byte[] second)
    {
        if (first == second)
            return true;
        if (first == null || second == null)
            return false;
        if (first.Length != second.Length)
            return false;
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
                return false;
        }
        return true;
    }

    protected Value()
    {
    }
}

internal class TextValue : Value
{
    public string Text;

    public override ValueKind Type
    {
        get { return ValueKind.Text; }
    }

    public TextValue(string text)
    {
        Text = text;
    }

    /// <summary>
    /// Each byte becomes the char with the same code 0–255; no encoding is applied.
    /// </summary>
    public TextValue(byte[] data)
    {
        char[] chars = new char[data.Length];
        for (int i = 0; i < chars.Length; i++)
        {
            chars[i] = (char)data[i];
        }
        Text = new string(chars);
    }

    public override string ToString()
    {
        return Text;
    }

    public override bool IsEqualTo(Value other)
    {
        if (other.GetType() != GetType() || !base.IsEqualTo(other))
            return false;
        return Text == ((TextValue)other).Text;
    }
}

internal class BytesValue : Value
{
    public byte[] Data;

    public override ValueKind Type
    {
        get { return ValueKind.Bytes; }
    }

    public BytesValue(byte[] data)
    {
        Data = data;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        foreach (byte b in Data)
        {
            // Decimal bytes are joined without a separator, so {1,23} and {12,3} both print "123".
            builder.Append(b.ToString());
        }
        return builder.ToString();
    }

    public override bool IsEqualTo(Value other)
    {
        if (other.GetType() != GetType() || !base.IsEqualTo(other))
            return false;
        return ByteArraysEqual(Data, ((BytesValue)other).Data);
    }
}

internal class IntArrayValue : Value
{
    public int[] Values;

    public override ValueKind Type
    {
        get { return ValueKind.Numbers; }
    }

    public IntArrayValue(int[] values)
    {
        Values = values;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        foreach (int v in Values)
        {
            // Each value is zero-padded to at least three digits (7 gives "007"); longer numbers
            // are not cut.
            builder.Append(StringTable.Get(345162) + v.ToString().PadLeft(3, '0'));
        }
        return builder.ToString();
    }

    public override bool IsEqualTo(Value other)
    {
        if (other.GetType() != GetType() || !base.IsEqualTo(other))
            return false;
        return IntArraysEqual(Values, ((IntArrayValue)other).Values);
    }
}

internal class EncodedValue : Value
{
    public byte[] Data;
    /// <summary>
    /// May be null; ToString then falls back to a fixed code-page encoding.
    /// </summary>
    public System.Text.Encoding Encoding;

    public override ValueKind Type
    {
        get { return ValueKind.Encoded; }
    }

    public EncodedValue(byte[] data)
    {
        Data = data;
    }

    public EncodedValue(byte[] data, System.Text.Encoding encoding)
    {
        Data = data;
        Encoding = encoding;
    }

    public override string ToString()
    {
        System.Text.Encoding encoding = Encoding ?? System.Text.Encoding.GetEncoding(28591);
        return encoding.GetString(Data);
    }

    public override bool IsEqualTo(Value other)
    {
        if (other.GetType() != GetType() || !base.IsEqualTo(other))
            return false;
        // Only the bytes are compared; the Encoding is not.
        return ByteArraysEqual(Data, ((EncodedValue)other).Data);
    }
}

internal class OpenToken : Value
{
    public override ValueKind Type
    {
        get { return ValueKind.Symbol; }
    }

    public override string ToString()
    {
        return StringTable.Get(345156);
    }

    public OpenToken()
    {
    }
}

internal class CloseToken : Value
{
    public override ValueKind Type
    {
        get { return ValueKind.Symbol; }
    }

    public override string ToString()
    {
        return StringTable.Get(345155);
    }

    public CloseToken()
    {
    }
}

internal class SeparatorToken : Value
{
    public override ValueKind Type
    {
        get { return ValueKind.Symbol; }
    }

    public override string ToString()
    {
        return StringTable.Get(345173);
    }

    public SeparatorToken()
    {
    }
}

internal class EndToken : Value
{
    public override ValueKind Type
    {
        get { return ValueKind.Symbol; }
    }

    public override string ToString()
    {
        return StringTable.Get(345519);
    }

    public EndToken()
    {
    }
}

internal class NumberValue : Value
{
    public readonly int Number;

    public override ValueKind Type
    {
        get { return ValueKind.Symbol; }
    }

    public NumberValue(int number)
    {
        Number = number;
    }

    public override string ToString()
    {
        return StringTable.Get(345528) + Number.ToString() + StringTable.Get(345526);
    }
}

internal class PackedValue : Value
{
    public readonly int HighNibble;
    public readonly int LowNibble;
    public readonly int Row;
    public readonly int Column;

    public override ValueKind Type
    {
        get { return ValueKind.Symbol; }
    }

    public PackedValue(int packed, int row, int column)
    {
        // For example, 90 gives HighNibble 5 and LowNibble 10.
        LowNibble = packed % 16;
        HighNibble = packed >> 4;
        Row = row;
        Column = column;
    }

    public override string ToString()
    {
        return StringTable.Get(345520) + HighNibble.ToString() + StringTable.Get(345522) + LowNibble.ToString() + StringTable.Get(345487) + Row.ToString() + StringTable.Get(345473) + Column.ToString() + StringTable.Get(345499);
    }
}
