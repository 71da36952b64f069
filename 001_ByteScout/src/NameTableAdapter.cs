/*
 * Forwards every XmlNameTable lookup and insert to one private NameTable, so names come back as
 * shared string instances; GetOrAdd adds a name only when a lookup misses.
 */
using System.Xml;

internal class NameTableAdapter : XmlNameTable
{
    public override string Add(string array)
    {
        return innerTable.Add(array);
    }

    public override string Add(char[] array, int offset, int length)
    {
        return innerTable.Add(array, offset, length);
    }

    public override string Get(string array)
    {
        return innerTable.Get(array);
    }

    public override string Get(char[] array, int offset, int length)
    {
        return innerTable.Get(array, offset, length);
    }

    internal string GetOrAdd(string name)
    {
        string text = Get(name);
        // Get returns null for an unseen name, so Add runs only then.
        if (text == null)
        {
            text = Add(name);
        }
        return text;
    }

    /// <summary>
    /// Created once per adapter and shared by all four overrides.
    /// </summary>
    private NameTable innerTable = new NameTable();
}
