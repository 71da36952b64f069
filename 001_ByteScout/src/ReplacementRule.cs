/// <summary>
/// The replacement rule.
/// </summary>
internal class ReplacementRule
{
    /// <summary>
    /// The _search string.
    /// </summary>
    private readonly string _searchString;

    /// <summary>
    /// The _replacement string.
    /// </summary>
    private readonly string _replacementString;

    /// <summary>
    /// The _is regex.
    /// </summary>
    private readonly bool _isRegex;

    /// <summary>
    /// The _regex options.
    /// </summary>
    private readonly System.Text.RegularExpressions.RegexOptions _regexOptions;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReplacementRule"/> class.
    /// </summary>
    /// <param name="searchString">
    ///     The search string.
    /// </param>
    /// <param name="replacementString">
    ///     The replacement string.
    /// </param>
    /// <param name="isRegex">
    ///     The is regex.
    /// </param>
    /// <param name="regexOptions">
    /// The regex Options.
    /// </param>
    public ReplacementRule(string searchString, string replacementString, bool isRegex, System.Text.RegularExpressions.RegexOptions regexOptions)
    {
        _searchString = searchString;
        _replacementString = replacementString;
        _isRegex = isRegex;
        _regexOptions = regexOptions;
    }

    /// <summary>
    /// Gets the search string.
    /// </summary>
    public string SearchString
    {
        get
        {
            return _searchString;
        }
    }

    /// <summary>
    /// Gets the replacement string.
    /// </summary>
    public string ReplacementString
    {
        get
        {
            return _replacementString;
        }
    }

    /// <summary>
    /// Gets a value indicating whether is regex.
    /// </summary>
    public bool IsRegex
    {
        get
        {
            return _isRegex;
        }
    }

    /// <summary>
    /// Gets the regex options.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public System.Text.RegularExpressions.RegexOptions Options
    {
        get
        {
            return _regexOptions;
        }
    }

    /// <summary>
    /// The equals.
    /// </summary>
    /// <param name="other">
    /// The other rule.
    /// </param>
    /// <returns>
    /// The System.Boolean.
    /// </returns>
    protected bool EqualsRule(ReplacementRule other)
    {
        var sameSearch = string.Equals(SearchString, other.SearchString);
        if (!sameSearch)
        {
            return false;
        }

        if (IsRegex != other.IsRegex)
        {
            return false;
        }

        if (!string.Equals(ReplacementString, other.ReplacementString))
        {
            return false;
        }

        return Options == other.Options;
    }

    /// <summary>
    /// The equals.
    /// </summary>
    /// <param name="obj">
    /// The object.
    /// </param>
    /// <returns>
    /// The System.Boolean.
    /// </returns>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (!ReferenceEquals(obj.GetType(), GetType()))
        {
            return false;
        }

        return EqualsRule((ReplacementRule)obj);
    }

    /// <summary>
    /// The get hash code.
    /// </summary>
    /// <returns>
    /// The System.Int32.
    /// </returns>
    public override int GetHashCode()
    {
        return ((((SearchString != null ? SearchString.GetHashCode() : 0) * 397) ^ IsRegex.GetHashCode()) * 397 ^ (ReplacementString != null ? ReplacementString.GetHashCode() : 0)) * 397 ^ Options.GetHashCode();
    }
}
