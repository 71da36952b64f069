/*
 * Keeps embedded files in a SortedList keyed by file name with ordinal comparison, mirrored into a
 * flat PdfArray that alternates a name string and a file dictionary. Add rebuilds the whole array
 * from the sorted list, so the array stays in key order. Loading reads the pairs back from the
 * existing array, or stores a fresh one in the tree dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class EmbeddedFileCollection : IEnumerable<EmbeddedFile>
{
   private readonly PdfDictionary2 dictionary;
   private readonly NamesDictionary owner;
   /// <summary>
   /// The array made by this initializer is the one stored when no existing array is found.
   /// </summary>
   private PdfArray entries = new PdfArray();
   private readonly SortedList<string, EmbeddedFile> files = new SortedList<string, EmbeddedFile>(StringComparer.Ordinal);

   internal EmbeddedFileCollection(NamesDictionary namesDictionary)
   {
      owner = namesDictionary;
      dictionary = new PdfDictionary2();
      dictionary.Set(StringTable.bdnr(279197), entries);
   }

   internal EmbeddedFileCollection(PdfDictionary2 treeDictionary, NamesDictionary namesDictionary)
   {
      owner = namesDictionary;
      dictionary = treeDictionary;
      LoadEntries();
   }

   public int Count
   {
      get
      {
         return files.Count;
      }
   }

   public EmbeddedFile this[string fileName]
   {
      get { return files[fileName]; }
   }

   public void Add(EmbeddedFile embeddedFile)
   {
      if (embeddedFile == null)
         throw new ArgumentNullException(StringTable.bdnr(279195));

      string fileName = embeddedFile.FileName;
      // A duplicate name throws before either the list or the array changes.
      if (files.ContainsKey(fileName))
         throw new CacheException(StringTable.bdnr(279272));
      files.Add(fileName, embeddedFile);
      // Rebuilding from files keeps the array sorted; for example, adding b and then a yields the
      // array a, fileA, b, fileB.
      entries.Clear();
      foreach (KeyValuePair<string, EmbeddedFile> keyValuePair in files)
      {
         entries.Add(new PdfString(keyValuePair.Key, true));
         entries.Add(keyValuePair.Value.Content.GetValues());
      }
   }

   /// <summary>
   /// The array is emptied in place, so the dictionary still holds the same array, now empty.
   /// </summary>
   public void Clear()
   {
      files.Clear();
      entries.Clear();
   }

   internal PdfDictionary2 GetDictionary()
   {
      return dictionary;
   }

   private void LoadEntries()
   {
      PdfArray existing;
      // Without an existing array the fresh array is used and stored in the dictionary.
      if ((existing = dictionary[StringTable.bdnr(279259)] as PdfArray) != null)
         entries = existing;
      else
         dictionary.Set(StringTable.bdnr(279259), entries);
      // Each odd index is paired with the name just before it; an unpaired trailing name is
      // skipped, and a repeated name throws from SortedList.Add.
      for (int i = 0; i < entries.Count; i++)
         if (i % 2 == 1)
            files.Add(entries[i - 1].ToString(), new EmbeddedFile(entries[i] as PdfDictionary2, entries));
   }

   [ComVisible(false)]
   public IEnumerator<EmbeddedFile> GetEnumerator()
   {
      return files.Values.GetEnumerator();
   }

   IEnumerator IEnumerable.GetEnumerator()
   {
      return GetEnumerator();
   }
}
