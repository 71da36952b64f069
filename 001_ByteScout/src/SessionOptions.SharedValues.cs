using System.Collections.Generic;

internal partial class SessionOptions
{
    /// <summary>
    /// The table LookupTable fills on first use.
    /// </summary>
    private static Dictionary<string, string> SharedValues;
}
