/// <summary>
/// Represents a named symbol with an optional byte payload, where equality compares the name and,
/// through SpreadsheetConversions.ArraysEqual, the payload; Equals and != both route through the ==
/// operator.
/// </summary>
internal class Symbol2
{
    private string name;
    private byte[] data;
	internal bool Marked;
    public Symbol2(string name)
    {
        this.name = name;
    }
    public Symbol2(string name, byte[] data) : this(name)
    {
        this.data = data;
    }
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }
    public byte[] Data
    {
        get
        {
            return data;
        }
        set
        {
            data = value;
        }
    }
    public override int GetHashCode()
    {
        if (data != null)
        {
            // An array's ToString returns its type name rather than its bytes, so this hash varies
            // only with the name and whether data is set.
            return (name + data.ToString()).GetHashCode();
        }
        return name.GetHashCode();
    }
    public static bool operator ==(Symbol2 left, Symbol2 right)
    {
        // The reference check covers both-null and same-instance cases; the object casts below
        // keep the null tests from re-entering this operator.
        if (object.ReferenceEquals(left, right))
        {
            return true;
        }
        else if ((object)left == null || (object)right == null)
        {
            return false;
        }
        if (left.name == right.name)
        {
            if (SpreadsheetConversions.ArraysEqual(left.data, right.data))
            {
                return true;
            }
        }
        return false;
    }
    public static bool operator !=(Symbol2 left, Symbol2 right)
    {
        return !(left == right);
    }
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        Symbol2 symbol = obj as Symbol2;
        if ((object)symbol == null)
        {
            return false;
        }
        return this == symbol;
    }
    public override string ToString()
    {
        return name;
    }
}
