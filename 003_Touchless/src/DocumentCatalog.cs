/// <summary>
/// Wraps a catalog PdfDictionary2 and exposes its parts as wrappers that are built on first use.
/// Each getter checks its cached field, and on first access a Load method reads the matching entry
/// from the dictionary. For most wrappers, a missing entry is replaced by a new empty one that is
/// stored in the catalog, so reading a property can add entries. OpenAction and the five Appearance
/// setters update both the cached field and the dictionary entry. One ItemView, created in each
/// constructor, is handed to every wrapper that takes a view, and FindEmbeddedStream searches the
/// Resources registry for a stream.
/// </summary>
internal class DocumentCatalog
{
   /// <summary>
   /// Every property reads and writes entries of this object directly, so changes made through the
   /// wrappers show up in this dictionary.
   /// </summary>
   private readonly PdfDictionary2 dictionary;
   /// <summary>
   /// Created once per catalog and passed to each wrapper that takes a view, so they all share the
   /// same instance.
   /// </summary>
   private readonly ItemView view;
   private NamesDictionary namesDictionary;
   private PageCollection pageCollection;
   private OptionsWrapper optionsWrapper;
   private PageLabelCollection pageLabels;
   private OutlineCollection outlineCollection;
   private ResourceRegistry2 resourceRegistry;
   private ResourceSet resourceSet;
   private Action2 openAction;
   /// <summary>
   /// Cached wrappers for the five appearance entries; StoreAppearance chooses the field by key,
   /// and a field that is null is loaded again on the next get.
   /// </summary>
   private Appearance firstAppearance, secondAppearance, thirdAppearance, fourthAppearance, fifthAppearance;
   /// <summary>
   /// Only read and written through IsModified; no other member of this class changes it.
   /// </summary>
   private bool modified;

   /// <summary>
   /// Builds an empty catalog that starts with one name entry; the other entries are added on
   /// demand by the Load methods when their properties are first read.
   /// </summary>
   internal DocumentCatalog()
   {
      dictionary = new PdfDictionary2();

      dictionary.Set(StringTable.bdnr(245099), new PdfName(StringTable.bdnr(245088)));
      view = new ItemView(this);
   }

   /// <summary>
   /// Wraps an existing catalog dictionary; a null argument throws CacheErrorFive here, not later
   /// at the first property access.
   /// </summary>
   internal DocumentCatalog(PdfDictionary2 catalogDictionary)
   {
      if (catalogDictionary == null)
         throw new CacheErrorFive();
      dictionary = catalogDictionary;
      view = new ItemView(this);
   }

   internal PdfDictionary2 GetDictionary()
   {
      return dictionary;
   }

   /// <summary>
   /// Forwards the page removal only when the page labels are already loaded; if Form was never
   /// read, nothing changes and no labels entry is created.
   /// </summary>
   internal void UpdateForm(int pageIndex)
   {
      if (pageLabels != null)
         pageLabels.RemovePages(pageIndex);
   }

   /// <summary>
   /// Reading this can add an empty pages entry to the catalog through LoadPageCollection.
   /// </summary>
   public PageCollection OptionalContent
   {
      get
      {
         if (pageCollection == null)
            LoadPageCollection();
         return pageCollection;
      }
   }

   public bool IsModified
   {
      get
      {
         return modified;
      }
      set
      {
         modified = value;
      }
   }

   public ResourceSet Info
   {
      get
      {
         // On first access the entry is looked up; if it is absent or not a dictionary, a new
         // ResourceSet is created and its store is written under the same key, so later loads find
         // it.
         if (resourceSet == null)
         {
            PdfDictionary2 infoDictionary = dictionary[StringTable.bdnr(245245)] as PdfDictionary2;
            if (infoDictionary != null)
               resourceSet = new ResourceSet(infoDictionary);
            else
            {
               resourceSet = new ResourceSet();
               dictionary.Set(StringTable.bdnr(245245), resourceSet.GetStore());
            }
         }
         return resourceSet;
      }
   }

   public OptionsWrapper Outlines
   {
      get
      {
         if (optionsWrapper == null)
            LoadOptions();
         return optionsWrapper;
      }
   }

   public OutlineCollection Pages
   {
      get
      {
         if (outlineCollection == null)
            LoadOutlines();
         return outlineCollection;
      }
   }

   /// <summary>
   /// Loading the labels here is what later lets UpdateForm forward page removals to them.
   /// </summary>
   internal PageLabelCollection Form
   {
      get
      {
         if (pageLabels == null)
            LoadPageLabels();
         return pageLabels;
      }
   }

   public BlendKind2 Permissions
   {
      // The getter passes the stored entry through PdfEnumMapper; an entry that is missing or is
      // not a PdfName reaches the mapper as null.
      get { return PdfEnumMapper.NameToBlendKind(dictionary[StringTable.bdnr(245234)] as PdfName); }
      set { dictionary.Set(StringTable.bdnr(245189), PdfEnumMapper.BlendKindToName(value)); }
   }

   public EncryptionSettings Encryption
   {
      // Follows the same read-map and map-write pattern as Permissions, with its own keys and
      // mapper methods.
      get { return PdfEnumMapper.NameToQuaddingKind(dictionary[StringTable.bdnr(245208)] as PdfName); }
      set { dictionary.Set(StringTable.bdnr(245201), PdfEnumMapper.QuaddingKindToName(value)); }
   }

   public Action2 OpenAction
   {
      get
      {
         // LoadOpenAction can leave the field null, and then every later get tries the load again.
         if (openAction == null)
            LoadOpenAction();
         return openAction;
      }
      set
      {
         // A non-null value is replaced by the result of its __n9192ef5506d61886e6ca804b call with
         // this view, and that result's __n620cc7870a2599c7acd64cac value is written into the
         // catalog; null clears both the field and the entry.
         if (value != null)
         {
            openAction = value.__n9192ef5506d61886e6ca804b(view);
            dictionary.Set(StringTable.bdnr(245034), openAction.__n620cc7870a2599c7acd64cac());
         }
         else
         {
            openAction = null;
            dictionary.Remove(StringTable.bdnr(245034));
         }
      }
   }

   public Appearance FirstContainer
   {
      get
      {
         // The get and set paths of all five containers go through LoadAppearance and
         // SetAppearance, each container with its own pair of keys.
         if (firstAppearance == null)
            LoadAppearance(StringTable.bdnr(245053));
         return firstAppearance;
      }
      set { SetAppearance(value, StringTable.bdnr(245048)); }
   }

   public Appearance SecondContainer
   {
      get
      {
         if (secondAppearance == null)
            LoadAppearance(StringTable.bdnr(245051));
         return secondAppearance;
      }
      set { SetAppearance(value, StringTable.bdnr(245046)); }
   }

   public Appearance ThirdContainer
   {
      get
      {
         if (thirdAppearance == null)
            LoadAppearance(StringTable.bdnr(245041));
         return thirdAppearance;
      }
      set { SetAppearance(value, StringTable.bdnr(245004)); }
   }

   public Appearance FourthContainer
   {
      get
      {
         if (fourthAppearance == null)
            LoadAppearance(StringTable.bdnr(245007));
         return fourthAppearance;
      }
      set { SetAppearance(value, StringTable.bdnr(245002)); }
   }

   public Appearance FifthContainer
   {
      get
      {
         if (fifthAppearance == null)
            LoadAppearance(StringTable.bdnr(244997));
         return fifthAppearance;
      }
      set { SetAppearance(value, StringTable.bdnr(244992)); }
   }

   internal NamesDictionary Names
   {
      get
      {
         if (namesDictionary == null)
            LoadNames();
         return namesDictionary;
      }
   }

   internal ResourceRegistry2 Resources
   {
      get
      {
         if (resourceRegistry == null)
            LoadResources();
         return resourceRegistry;
      }
   }

   /// <summary>
   /// Walks the array in the Resources root and stops at the first dictionary entry whose value
   /// under one key has text equal to a fixed string, that also has a reference entry holding a
   /// PdfStream2. parameters keeps the array from the last matching entry, even when that entry
   /// gave no stream.
   /// </summary>
   internal PdfStream2 FindEmbeddedStream(out PdfArray parameters)
   {
      parameters = null;

      // Reading Resources loads the registry and, when the catalog has none, stores an empty one
      // there.
      ResourceRegistry2 registry = Resources;
      if (registry == null)
         return null;
      PdfArray entries = registry.GetRoot()[StringTable.bdnr(244995)] as PdfArray;
      if (entries == null)
         return null;
      for (int i = 0; i < entries.Count; i++)
      {
         PdfDictionary2 entry = entries[i] as PdfDictionary2;
         if (entry != null && entry[StringTable.bdnr(245018)] != null && entry[StringTable.bdnr(245018)].ToString() == StringTable.bdnr(245013) && entry[StringTable.bdnr(245009)] != null)
         {
            if (entry[StringTable.bdnr(245100)] != null)
               parameters = entry[StringTable.bdnr(245100)] as PdfArray;
            PdfDictionary2 reference = entry[StringTable.bdnr(245009)] as PdfDictionary2;
            // Only a PdfStream2 is returned; any other value lets the loop go on to later entries.
            if (reference[StringTable.bdnr(245097)] != null && reference[StringTable.bdnr(245097)] is PdfStream2)
               return reference[StringTable.bdnr(245097)] as PdfStream2;
         }
      }
      return null;
   }

   /// <summary>
   /// Uses the existing dictionary when there is one; otherwise an empty PageCollection is created
   /// and its dictionary is stored in the catalog, so later edits land in the catalog and a later
   /// load finds them.
   /// </summary>
   private void LoadPageCollection()
   {
      PdfDictionary2 pagesDictionary = dictionary[StringTable.bdnr(245112)] as PdfDictionary2;
      if (pagesDictionary != null)
         pageCollection = new PageCollection(pagesDictionary, view);
      else
      {
         pageCollection = new PageCollection(view);
         dictionary.Set(StringTable.bdnr(245112), pageCollection.GetDictionary());
      }
   }

   /// <summary>
   /// Same pattern as LoadPageCollection, except that OptionsWrapper takes no view.
   /// </summary>
   private void LoadOptions()
   {
      PdfDictionary2 optionsDictionary = dictionary[StringTable.bdnr(245110)] as PdfDictionary2;
      if (optionsDictionary != null)
         optionsWrapper = new OptionsWrapper(optionsDictionary);
      else
      {
         optionsWrapper = new OptionsWrapper();
         dictionary.Set(StringTable.bdnr(245110), optionsWrapper.GetStore());
      }
   }

   private void LoadOutlines()
   {
      PdfDictionary2 outlinesDictionary = dictionary[StringTable.bdnr(245056)] as PdfDictionary2;
      if (outlinesDictionary != null)
         outlineCollection = new OutlineCollection(outlinesDictionary, view);
      else
      {
         outlineCollection = new OutlineCollection(view);
         dictionary.Set(StringTable.bdnr(245056), outlineCollection.GetDictionary());
      }
   }

   /// <summary>
   /// The new PageLabelCollection stores its tree dictionary under the key.
   /// </summary>
   private void LoadPageLabels()
   {
      PdfDictionary2 labelsDictionary = dictionary[StringTable.bdnr(245081)] as PdfDictionary2;
      if (labelsDictionary != null)
         pageLabels = new PageLabelCollection(labelsDictionary);
      else
      {
         pageLabels = new PageLabelCollection();
         dictionary.Set(StringTable.bdnr(245081), pageLabels.GetTreeDictionary());
      }
   }

   /// <summary>
   /// Same create-and-store pattern as the other loaders, with the branches written in the reverse
   /// order.
   /// </summary>
   private void LoadNames()
   {
      PdfDictionary2 namesEntry = dictionary[StringTable.bdnr(279212)] as PdfDictionary2;
      if (namesEntry == null)
      {
         namesDictionary = new NamesDictionary();
         dictionary.Set(StringTable.bdnr(279212), namesDictionary.Dictionary);
      }
      else
         namesDictionary = new NamesDictionary(namesEntry);
   }

   private void LoadResources()
   {
      PdfDictionary2 resourcesEntry = dictionary[StringTable.bdnr(279210)] as PdfDictionary2;
      if (resourcesEntry == null)
      {
         resourceRegistry = new ResourceRegistry2();
         dictionary.Set(StringTable.bdnr(279210), resourceRegistry.GetRoot());
      }
      else
         resourceRegistry = new ResourceRegistry2(resourcesEntry);
   }

   /// <summary>
   /// A dictionary becomes an Action2 through Action2.Create. An array is wrapped in Action3 inside
   /// a FieldAnnotation, and the entry is overwritten with the annotation's
   /// __n620cc7870a2599c7acd64cac value. Any other value, including a missing entry, leaves
   /// openAction null.
   /// </summary>
   private void LoadOpenAction()
   {
      PdfObject actionObject = dictionary[StringTable.bdnr(279203)];
      PdfDictionary2 actionDictionary;
      if ((actionDictionary = actionObject as PdfDictionary2) != null)
      {
         openAction = Action2.Create(actionDictionary, view);
      }
      else if (actionObject is PdfArray)
      {
         FieldAnnotation annotation = new FieldAnnotation(new Action3(actionObject, view));
         annotation.birq = view;
         openAction = annotation;
         dictionary.Set(StringTable.bdnr(279203), openAction.__n620cc7870a2599c7acd64cac());
      }
   }

   /// <summary>
   /// Reads a parent dictionary under a fixed key and then the given key inside it; the while loop
   /// runs at most once and acts as an if. Nothing is created when either level is missing, and
   /// StoreAppearance drops a key it does not recognize.
   /// </summary>
   private void LoadAppearance(string key)
   {
      PdfDictionary2 entry = dictionary[StringTable.bdnr(279222)] as PdfDictionary2;
      while (entry != null)
      {
         if ((entry = entry[key] as PdfDictionary2) != null)
         {
            StoreAppearance(new Appearance(entry, view), key);
            break;
         }
         break;
      }
   }

   /// <summary>
   /// With a value, caches its __n9192ef5506d61886e6ca804b result, makes the parent dictionary if
   /// it is missing or not a dictionary, and stores the __n620cc7870a2599c7acd64cac value under
   /// key. With null, clears the cache and removes key; when the last key is removed the parent
   /// reaches Count 0 and is removed as well.
   /// </summary>
   private void SetAppearance(Appearance appearance, string key)
   {
      if (appearance != null)
      {
         Appearance copy = (Appearance)appearance.__n9192ef5506d61886e6ca804b(view);
         StoreAppearance(copy, key);
         if (!(dictionary[StringTable.bdnr(279217)] is PdfDictionary2))
            dictionary.Set(StringTable.bdnr(279217), new PdfDictionary2());
         (dictionary[StringTable.bdnr(279217)] as PdfDictionary2).Set(key, copy.__n620cc7870a2599c7acd64cac());
      }
      else
      {
         StoreAppearance(null, key);
         if ((dictionary[StringTable.bdnr(279217)] as PdfDictionary2) != null)
         {
            (dictionary[StringTable.bdnr(279217)] as PdfDictionary2).Remove(key);
            if ((dictionary[StringTable.bdnr(279217)] as PdfDictionary2).Count == 0)
               dictionary.Remove(StringTable.bdnr(279217));
         }
      }
   }

   /// <summary>
   /// Matches the key against five fixed strings in turn; a key that matches none of them leaves
   /// every field unchanged.
   /// </summary>
   private void StoreAppearance(Appearance appearance, string key)
   {
      if (key == StringTable.bdnr(279180))
         firstAppearance = appearance;
      else if (key == StringTable.bdnr(279183))
         secondAppearance = appearance;
      else if (key == StringTable.bdnr(279178))
         thirdAppearance = appearance;
      else if (key == StringTable.bdnr(279173))
         fourthAppearance = appearance;
      else if (key == StringTable.bdnr(279168))
         fifthAppearance = appearance;
   }
}
