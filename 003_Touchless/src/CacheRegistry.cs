/*
 * Declares the partial class's shared static state: two hashtables and one node reference.
 */
using System.Collections;

internal static partial class CacheRegistry
{
    private static Hashtable entries;
    public static Hashtable LookupTable;
    private static CacheNode currentNode;
}
