/// <summary>
/// Defines value objects that each report a Band kind and a string form: text, raw bytes, integer
/// arrays, bytes decoded with a chosen encoding, and several operator-kind markers. Equality is
/// layered. The base IsEqualTo compares only Kind, while the data-carrying subclasses also require
/// the exact same runtime type and equal contents, checked by the element-by-element array helpers.
/// </summary>
internal abstract class DataValue
{
    public abstract Band Kind { get; }
    public abstract string ToString();

    public virtual bool IsEqualTo(DataValue other)
    {
        return other.Kind == this.Kind;
    }

    /// <summary>
    /// Two references to the same array, including two nulls, count as equal; one null, a length
    /// mismatch or any differing element does not.
    /// </summary>
    protected bool IntArraysEqual(int[] first, int[] second)
    {
        if (first == second)
        {
            return true;
        }
        if (first == null || second == null)
        {
            return false;
        }
        if (first.Length != second.Length)
        {
            return false;
        }
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Applies the same rules as IntArraysEqual, to bytes.
    /// </summary>
    protected bool ByteArraysEqual(byte[] first, byte[] second)
    {
        if (first == second)
        {
            return true;
        }
        if (first == null || second == null)
        {
            return false;
        }
        if (first.Length != second.Length)
        {
            return false;
        }
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
            {
                return false;
            }
        }
        return true;
    }
}

internal class TextValue : DataValue
{
    public string Text;

    public override Band Kind
    {
        get
        {
            return Band.Text;
        }
    }

    public TextValue(string text)
    {
        this.Text = text;
    }

    /// <summary>
    /// Each byte becomes the char with the same code, 0 to 255, with no encoding table applied.
    /// </summary>
    public TextValue(byte[] bytes)
    {
        char[] chars = new char[bytes.Length];
        for (int i = 0; i < chars.Length; i++)
        {
            chars[i] = (char)bytes[i];
        }
        this.Text = new string(chars);
    }

    public override string ToString()
    {
        return this.Text;
    }

    public override bool IsEqualTo(DataValue other)
    {
        // Requiring the same runtime type means a subclass instance never equals a TextValue; the
        // strings are then compared by value.
        return other.GetType() == base.GetType() && base.IsEqualTo(other) && this.Text == ((TextValue)other).Text;
    }
}

internal class ByteValue : DataValue
{
    public byte[] Bytes;

    public override Band Kind
    {
        get
        {
            return Band.Binary;
        }
    }

    public ByteValue(byte[] bytes)
    {
        this.Bytes = bytes;
    }

    /// <summary>
    /// The decimal forms are joined without separators, so bytes {1, 23} and {12, 3} both give
    /// "123".
    /// </summary>
    public override string ToString()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        byte[] bytes = this.Bytes;
        for (int i = 0; i < bytes.Length; i++)
        {
            byte value = bytes[i];
            stringBuilder.Append(value.ToString());
        }
        return stringBuilder.ToString();
    }

    public override bool IsEqualTo(DataValue other)
    {
        return other.GetType() == base.GetType() && base.IsEqualTo(other) && this.ByteArraysEqual(this.Bytes, ((ByteValue)other).Bytes);
    }
}

internal class IntArrayValue : DataValue
{
    public int[] Values;

    public override Band Kind
    {
        get
        {
            return Band.IntArray;
        }
    }

    public IntArrayValue(int[] values)
    {
        this.Values = values;
    }

    /// <summary>
    /// Each value gets a leading comma and is left-padded with zeros to three characters; for
    /// example, {5, 42, 1234} gives ",005,042,1234".
    /// </summary>
    public override string ToString()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        int[] values = this.Values;
        for (int i = 0; i < values.Length; i++)
        {
            int value = values[i];
            stringBuilder.Append("," + value.ToString().PadLeft(3, '0'));
        }
        return stringBuilder.ToString();
    }

    public override bool IsEqualTo(DataValue other)
    {
        return other.GetType() == base.GetType() && base.IsEqualTo(other) && this.IntArraysEqual(this.Values, ((IntArrayValue)other).Values);
    }
}

internal class EncodedTextValue : DataValue
{
    public byte[] RawBytes;

    public System.Text.Encoding TextEncoding;

    public override Band Kind
    {
        get
        {
            return Band.EncodedText;
        }
    }

    public EncodedTextValue(byte[] rawBytes)
    {
        this.RawBytes = rawBytes;
    }

    public EncodedTextValue(byte[] rawBytes, System.Text.Encoding textEncoding)
    {
        this.RawBytes = rawBytes;
        this.TextEncoding = textEncoding;
    }

    /// <summary>
    /// When no encoding is set, the bytes are decoded with code page 28591 (ISO-8859-1).
    /// </summary>
    public override string ToString()
    {
        System.Text.Encoding encoding = this.TextEncoding;
        if (encoding == null)
        {
            encoding = System.Text.Encoding.GetEncoding(28591);
        }
        return encoding.GetString(this.RawBytes);
    }

    public override bool IsEqualTo(DataValue other)
    {
        // Only the raw bytes are compared, so two values with the same bytes but different
        // encodings are equal.
        return other.GetType() == base.GetType() && base.IsEqualTo(other) && this.ByteArraysEqual(this.RawBytes, ((EncodedTextValue)other).RawBytes);
    }
}

/// <summary>
/// Operator-kind classes like this one keep the base IsEqualTo, so each equals any value whose Kind
/// is Band.Operator, including instances of the other marker classes.
/// </summary>
internal class FixedValueOne : DataValue
{
    public override Band Kind
    {
        get
        {
            return Band.Operator;
        }
    }

    public override string ToString()
    {
        return "<<";
    }
}

internal class FixedValueTwo : DataValue
{
    public override Band Kind
    {
        get
        {
            return Band.Operator;
        }
    }

    public override string ToString()
    {
        return ">>";
    }
}

internal class FixedValueThree : DataValue
{
    public override Band Kind
    {
        get
        {
            return Band.Operator;
        }
    }

    public override string ToString()
    {
        return "]";
    }
}

internal class FixedValueFour : DataValue
{
    public override Band Kind
    {
        get
        {
            return Band.Operator;
        }
    }

    public override string ToString()
    {
        return "[";
    }
}

internal class IndexedValue : DataValue
{
    public readonly int Index;

    public override Band Kind
    {
        get
        {
            return Band.Operator;
        }
    }

    public IndexedValue(int index)
    {
        this.Index = index;
    }

    /// <summary>
    /// The index is written in decimal after a slash, followed by whatever
    /// ResourceStrings.DecodeString returns for these arguments.
    /// </summary>
    public override string ToString()
    {
        return "/" + this.Index.ToString() + ResourceStrings.DecodeString("", 62088);
    }
}

internal class CompositeValue : DataValue
{
    public readonly int HighBits;

    public readonly int LowBits;

    public readonly int SecondValue;

    public readonly int ThirdValue;

    public override Band Kind
    {
        get
        {
            return Band.Operator;
        }
    }

    /// <summary>
    /// The first argument is split into its low four bits and the remaining higher bits; for
    /// example, 53 (0x35) gives LowBits 5 and HighBits 3.
    /// </summary>
    public CompositeValue(int first, int second, int third)
    {
        this.LowBits = first % 16;
        this.HighBits = first >> 4;
        this.SecondValue = second;
        this.ThirdValue = third;
    }

    public override string ToString()
    {
        // Both parts print in decimal, so 53, 7 and 9 give "0x3x5:7,9" followed by the
        // ResourceStrings.DecodeString result.
        return "0x" + this.HighBits.ToString() + "x" + this.LowBits.ToString() + ":" + this.SecondValue.ToString() + "," + this.ThirdValue.ToString() + ResourceStrings.DecodeString("", 63260);
    }
}
