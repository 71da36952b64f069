/*
 * Specializes NameTree for string keys: WithinLimits tests a key against a node's two limit
 * strings with ordinal comparison, and LookupValue scans a leaf's name and value pairs for an
 * exact match.
 */
using System;

internal class EmbeddedFileTree : NameTree
{
   /// <summary>
   /// This constructor leaves nodes null, so Find returns null.
   /// </summary>
   internal EmbeddedFileTree()
   {
      keyName = StringTable.bdnr(279101);
   }

   internal EmbeddedFileTree(PdfDictionary2 treeDictionary)
       : base(treeDictionary)
   {
      keyName = StringTable.bdnr(279099);
   }

   protected override bool WithinLimits(PdfArray limits, object key)
   {
      string text = key as string;
      if (text == null)
         throw new ArgumentException(StringTable.bdnr(279089));
      PdfString lower = limits[0] as PdfString;
      PdfString upper = limits[1] as PdfString;
      // Both bounds are inclusive; for example, limits a and c accept b and c but reject d, and
      // limits that are not strings reject every key.
      return lower != null && upper != null && string.Compare(lower.GetText(), text, StringComparison.Ordinal) <= 0 && string.Compare(upper.GetText(), text, StringComparison.Ordinal) >= 0;
   }

   protected override PdfObject LookupValue(PdfArray entries, object key)
   {
      while (entries != null)
      {
         string name = (string)key;
         // Steps by two and reads names at even indexes; the first matching name returns the value
         // stored after it.
         for (int i = 0; i < entries.Count; i += 2)
         {
            PdfString entryName = entries[i] as PdfString;
            if (entryName != null && entryName.GetText() == name)
               return entries[i + 1];
         }
         break;
      }
      return null;
   }
}
