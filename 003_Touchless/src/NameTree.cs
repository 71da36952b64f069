/// <summary>
/// Looks up a key in a name tree stored as nested PdfDictionary2 nodes. FindIn passes a node's
/// array under keyName to LookupValue; otherwise it descends into the kids array, where FindInKids
/// follows the first kid whose limits pass WithinLimits. Subclasses set keyName and supply both
/// comparisons.
/// </summary>
internal abstract class NameTree
{
   protected PdfDictionary2 nodes;
   /// <summary>
   /// Set by each subclass; FindIn uses it to find a node's leaf array.
   /// </summary>
   protected string keyName;

   internal PdfDictionary2 GetNodes()
   {
      return nodes;
   }

   internal NameTree()
   {
   }

   internal NameTree(PdfDictionary2 treeDictionary)
   {
      nodes = treeDictionary;
   }

   internal void Clear()
   {
      nodes.Clear();
   }

   internal PdfObject Find(object key)
   {
      return FindIn(nodes, key);
   }

   protected PdfObject FindIn(PdfDictionary2 node, object key)
   {
      if (node == null)
         return null;
      PdfArray entries;
      // A node that has a leaf array is treated as a leaf, and its kids are not examined.
      if ((entries = node[keyName] as PdfArray) != null)
         return LookupValue(entries, key);
      PdfArray kids;
      if ((kids = node[StringTable.bdnr(279147)] as PdfArray) != null)
         return FindInKids(kids, key);
      return null;
   }

   protected PdfObject FindInKids(PdfArray kids, object key)
   {
      for (int i = 0; i < kids.Count; i++)
      {
         PdfDictionary2 kid;
         if ((kid = kids[i] as PdfDictionary2) != null)
         {
            PdfArray limits;
            // Kids without a limits array are skipped, and only the first kid in range is
            // searched; a miss there returns null without trying any later kid.
            if ((limits = kid[StringTable.bdnr(279136)] as PdfArray) != null && WithinLimits(limits, key))
               return FindIn(kid, key);
         }
      }
      return null;
   }

   protected abstract bool WithinLimits(PdfArray limits, object key);

   protected abstract PdfObject LookupValue(PdfArray entries, object key);
}
