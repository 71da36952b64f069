/*
 * Holds one static integer-to-integer dictionary shared across the partial class.
 */
using System.Collections.Generic;

internal partial class IntegerMap
{
    /// <summary>
    /// It has no initializer here, so it is null until assigned.
    /// </summary>
    public static Dictionary<int, int> agio;
}
