/*
 * Declares the static fields of a partial class: two untyped Hashtables and a StateInfo, shared by
 * all callers.
 */
using System.Collections;

internal static partial class ObjectCache
{
    private static Hashtable cache;
    /// <summary>
    /// Public, so any code can read, change or replace this table.
    /// </summary>
    public static Hashtable items;
    private static StateInfo state;
}
