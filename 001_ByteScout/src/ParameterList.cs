/// <summary>
/// Parses a semicolon-separated string of name=value entries. Each pair is kept in order in pairs
/// and also grouped by its trimmed, lowercased name in pairsByName, and both are filled once in the
/// constructor. For example, "A=1; b = 2;a=3" gives (a,"1"), (b," 2"), (a,"3"), and FirstValue("a")
/// returns "1". Lookups use the name exactly as given, so only lowercase names find anything.
/// </summary>
internal class ParameterList {
    internal readonly string Source;
    private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> pairs;
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>> pairsByName;
    internal ParameterList() : this(null) {
    }
    internal ParameterList(string source) {
        Source = source;
        pairs = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
        pairsByName = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>>();
        Parse(source);
    }
    internal static string GetValue(string source, string name) {
        ParameterList list = new ParameterList(source);
        return list.FirstValue(name);
    }
    /// <summary>
    /// A null name returns the internal list of all pairs itself, so changes made by the caller
    /// affect this instance. An unknown name returns a new empty list.
    /// </summary>
    internal System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> GetPairs(string name) {
        if (name == null) {
            return pairs;
        }
        if (!pairsByName.ContainsKey(name)) {
            return new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
        }
        return pairsByName[name];
    }
    /// <summary>
    /// A missing name gives string.Empty, and a found value is trimmed only here, so " 2" becomes
    /// "2".
    /// </summary>
    internal string FirstValue(string name) {
        if (name == null) {
            throw new System.ArgumentNullException();
        }
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> found = GetPairs(name);
        if (found.Count == 0) {
            return string.Empty;
        }
        return found[0].Value.Trim();
    }
    private void Parse(string source) {
        pairs.Clear();
        pairsByName.Clear();
        if (source == null) {
            return;
        }
        string[] parts = source.Split(new char[]{';'});
        for (int i = 0; i < parts.Length; i++) {
            string part = parts[i];
            // Skips the empty pieces that come from ";;" or a trailing ';'. A whitespace-only
            // piece is still kept, with the key "" and the value "".
            if (part.Length == 0) {
                continue;
            }
            string[] fields = part.Split(new char[]{'='}, 2);
            if (fields.Length == 0) {
                continue;
            }
            // The split limit of 2 keeps any later '=' in the value, so "k=a=b" gives "a=b". A
            // piece without '=' gets the value "". The value is left untrimmed here.
            System.Collections.Generic.KeyValuePair<string, string> pair = new System.Collections.Generic.KeyValuePair<string, string>(fields[0].Trim().ToLower(), fields.Length < 2 ? "" : fields[1]);
            pairs.Add(pair);
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> list;
            if (pairsByName.ContainsKey(pair.Key)) {
                list = pairsByName[pair.Key];
            } else {
                list = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
                pairsByName[pair.Key] = list;
            }
            list.Add(pair);
        }
    }
}
