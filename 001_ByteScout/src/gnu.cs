// Stand-in for the pool of encoded texts that the library hands to ResourceStrings.DecodeString; the
// texts are not in the repository. Each property returns its own name, never the hidden text.
internal static class gnu
{
    internal static string _bzqnx => nameof(_bzqnx);

    internal static string _dpjz => nameof(_dpjz);

    internal static string _jet => nameof(_jet);

    internal static string _jhkzw => nameof(_jhkzw);

    internal static string _jo => nameof(_jo);

    internal static string _jop => nameof(_jop);

    internal static string _jpmx => nameof(_jpmx);

    internal static string _jq => nameof(_jq);

    internal static string _jqp => nameof(_jqp);

    internal static string _kwjzj => nameof(_kwjzj);

    internal static string _kwq => nameof(_kwq);

    internal static string _llj => nameof(_llj);

    internal static string _mm => nameof(_mm);

    internal static string _nojq => nameof(_nojq);

    internal static string _oq => nameof(_oq);

    internal static string _pfubx => nameof(_pfubx);

    internal static string _ppww => nameof(_ppww);

    internal static string _pwl => nameof(_pwl);

    internal static string _rojq => nameof(_rojq);

    internal static string _tl => nameof(_tl);

    internal static string _urooeeixrz => nameof(_urooeeixrz);

    internal static string _voclpvb => nameof(_voclpvb);

    internal static string _vv => nameof(_vv);

    internal static string _wk => nameof(_wk);

    internal static string _wx => nameof(_wx);

    internal static string _xjp => nameof(_xjp);
}
