/*
 * Maps string keys to string values in a Hashtable, while an ArrayList records the keys in the
 * order they were added. Add fills both together, and nothing removes from either, so their counts
 * match.
 */
using System;

class OrderedStringMap
{
    private System.Collections.Hashtable map = new System.Collections.Hashtable();
    private System.Collections.ArrayList keyOrder = new System.Collections.ArrayList();
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public string this[string key]
    {
        get
        {
            return map[key] as string;
        }
    }
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public string this[int index]
    {
        get
        {
            // Returns the key, not the value, added at that position: after Add("a","x") and
            // Add("b","y"), this[1] is "b".
            return keyOrder[index] as string;
        }
    }

    public int Count
    {
        get
        {
            return keyOrder.Count;
        }
    }
    public void Add(string key, string value)
    {
        // Hashtable.Add throws on a duplicate key before keyOrder is touched, so keyOrder never
        // holds a key twice.
        map.Add(key, value);
        keyOrder.Add(key);
    }

    public bool HasKey(string key)
    {
        return map.ContainsKey(key);
    }

    public bool HasValue(string value)
    {
        return map.ContainsValue(value);
    }

    /// <summary>
    /// Returns the first key whose value equals value, found in Hashtable order rather than
    /// insertion order, or null when no value matches.
    /// </summary>
    public string KeyOf(string value)
    {
        String key = null;
        foreach (String kvp in map.Keys)
        {
            if (map[kvp] as string == value)
            {
                key = kvp;
                break;
            }
        }
        return key;
    }

    public System.Collections.Generic.List<string> KeysOf(string value)
    {
        System.Collections.Generic.List<String> keys = new System.Collections.Generic.List<String>();
        foreach (String key in map.Keys)
        {
            if (map[key] as string == value)
                keys.Add(key);
        }
        // No match is reported as null, not as an empty list.
        if ((keys.Count > 0)) return keys;
        return null;
    }

    public virtual System.Collections.ICollection Keys
    {
        get
        {
            return map.Keys;
        }
    }
}
