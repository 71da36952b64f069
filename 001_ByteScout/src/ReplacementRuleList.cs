/// <summary>
/// The replacement rules.
/// </summary>
internal class ReplacementRuleList : System.Collections.IEnumerable
{
    /// <summary>
    /// The _rules.
    /// </summary>
    private readonly System.Collections.Generic.List<ReplacementRule> _rules = new System.Collections.Generic.List<ReplacementRule>();

    /// <summary>
    /// The get enumerator.
    /// </summary>
    /// <returns>
    /// The System.Collections.IEnumerator.
    /// </returns>
    public System.Collections.IEnumerator GetEnumerator()
    {
        return _rules.GetEnumerator();
    }

    /// <summary>
    /// Gets the count.
    /// </summary>
    public int Count
    {
        get
        {
            return _rules.Count;
        }
    }

    /// <summary>
    /// The as list.
    /// </summary>
    /// <returns>
    /// The list of <see cref="ReplacementRule"/>.
    /// </returns>
    [System.Runtime.InteropServices.ComVisible(false)]
    public System.Collections.Generic.IList<ReplacementRule> ToList()
    {
        return _rules.GetRange(0, Count);
    }

    /// <summary>
    /// The add.
    /// </summary>
    /// <param name="searchString">
    /// The search string.
    /// </param>
    /// <param name="replacementString">
    /// The replacement string.
    /// </param>
    /// <param name="isRegex">
    /// The is regex.
    /// </param>
    public void Add(string searchString, string replacementString, bool isRegex = false)
    {
        _rules.Add(new ReplacementRule(searchString, replacementString, isRegex, System.Text.RegularExpressions.RegexOptions.Multiline));
    }

    /// <summary>
    /// The add.
    /// </summary>
    /// <param name="searchString">
    /// The search string.
    /// </param>
    /// <param name="replacementString">
    /// The replacement string.
    /// </param>
    /// <param name="isRegex">
    /// The is regex.
    /// </param>
    /// <param name="regexOptions">
    /// The regex options.
    /// </param>
    [System.Runtime.InteropServices.ComVisible(false)]
    public void Add(string searchString, string replacementString, bool isRegex, System.Text.RegularExpressions.RegexOptions regexOptions)
    {
        _rules.Add(new ReplacementRule(searchString, replacementString, isRegex, regexOptions));
    }

    /// <summary>
    /// The [].
    /// </summary>
    /// <param name="index">
    /// The index.
    /// </param>
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public ReplacementRule this[int index]
    {
        get
        {
            return _rules[index];
        }

        set
        {
            _rules[index] = value;
        }
    }

    /// <summary>
    /// The add.
    /// </summary>
    /// <param name="item">
    /// The rule.
    /// </param>
    public void Add(ReplacementRule item)
    {
        _rules.Add(item);
    }

    /// <summary>
    /// The clear.
    /// </summary>
    public void Clear()
    {
        _rules.Clear();
    }

    /// <summary>
    /// The contains.
    /// </summary>
    /// <param name="item">
    /// The rule.
    /// </param>
    /// <returns>
    /// The System.Boolean.
    /// </returns>
    internal bool Contains(ReplacementRule item)
    {
        return _rules.Contains(item);
    }

    /// <summary>
    /// The copy to.
    /// </summary>
    /// <param name="array">
    /// The target array.
    /// </param>
    /// <param name="arrayIndex">
    /// The start index in the target array.
    /// </param>
    internal void CopyTo(ReplacementRule[] array, int arrayIndex)
    {
        _rules.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// The remove.
    /// </summary>
    /// <param name="item">
    /// The rule.
    /// </param>
    /// <returns>
    /// The System.Boolean.
    /// </returns>
    internal bool Remove(ReplacementRule item)
    {
        return _rules.Remove(item);
    }

    /// <summary>
    /// The index of.
    /// </summary>
    /// <param name="item">
    /// The rule.
    /// </param>
    /// <returns>
    /// The System.Int32.
    /// </returns>
    internal int IndexOf(ReplacementRule item)
    {
        return _rules.IndexOf(item);
    }

    /// <summary>
    /// The insert.
    /// </summary>
    /// <param name="index">
    /// The index.
    /// </param>
    /// <param name="item">
    /// The rule.
    /// </param>
    internal void Insert(int index, ReplacementRule item)
    {
        _rules.Insert(index, item);
    }

    /// <summary>
    /// The remove at.
    /// </summary>
    /// <param name="index">
    /// The index.
    /// </param>
    internal void RemoveAt(int index)
    {
        _rules.RemoveAt(index);
    }

    /// <summary>
    /// Writes the rules into a node.
    /// </summary>
    /// <param name="node">
    /// The target node.
    /// </param>
    internal void ExportRules(ref Newtonsoft.Json.Linq.JObject node)
    {
        var values = new System.Collections.Generic.List<object>();
        for (var i = 0; i < _rules.Count; i++)
        {
            values.Clear();
            values.Add(_rules[i].SearchString);
            values.Add(_rules[i].ReplacementString);
            values.Add(_rules[i].IsRegex);

            if (_rules[i].Options != System.Text.RegularExpressions.RegexOptions.Multiline)
            {
                values.Add(_rules[i].Options);
            }

            node.Add(ResourceStrings.DecodeString(""/*296681032*/, 58007) + (i > 0 ? (i + 1).ToString() : ""), new Newtonsoft.Json.Linq.JArray(values.ToArray()));
        }
    }
}
