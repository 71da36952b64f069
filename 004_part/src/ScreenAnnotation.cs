/*
 * Wraps a screen annotation dictionary and exposes nine appearance streams, each cached in a
 * private field. NormalAppearance reads and writes the Q entry of bnku directly. The others load
 * lazily from the MK subdictionary through LoadAppearance and write through SetAppearance, with
 * StoreAppearance choosing the cached field from the key string. Clone carries the dictionary, V,
 * P and every appearance into a new annotation, and Detach points bnkw and each cached stream at
 * another page.
 */
using System;

// Summary:
//     Defines properties of a screen annotation in a PDF document.
internal class ScreenAnnotation : Annotation
{
   private AppearanceStream normalAppearance;
   private AppearanceStream rolloverAppearance;
   private AppearanceStream downAppearance;
   private AppearanceStream focusAppearance;
   private AppearanceStream pressedAppearance;
   private AppearanceStream disabledAppearance;
   private AppearanceStream hoverAppearance;
   private AppearanceStream selectedAppearance;
   private AppearanceStream activeAppearance;
   //
   // Summary:
   //     Gets the Type type of the PDF object.
   public override Bytescout.PDF.AnnotationType Type
   {
      get { return Bytescout.PDF.AnnotationType.Screen; }
   }
   internal AppearanceStream NormalAppearance
   {
      get
      {
         // The stream is loaded once, so later changes to Q are not read back. If Q is absent or
         // not a dictionary, null is returned and the next read tries again.
         if (normalAppearance == null)
         {
            PdfDictionary dictionary = base.bnku["Q"] as PdfDictionary;
            if (dictionary != null)
            {
               normalAppearance = AppearanceStream.Create(dictionary, bnkw);
            }
         }
         return normalAppearance;
      }
      set
      {
         // Null clears both the cache and the Q entry; otherwise the result of arrg(bnkw) is
         // cached and its arrh() is stored under Q.
         if (value == null)
         {
            normalAppearance = null;
            bnku.bage("Q");
         }
         else
         {
            normalAppearance = value.arrg(bnkw);
            bnku.bagb("Q", normalAppearance.arrh());
         }
      }
   }

   internal AppearanceStream RolloverAppearance
   {
      get
      {
         if (rolloverAppearance == null)
         {
            LoadAppearance("a");
         }
         return rolloverAppearance;
      }
      set
      {
         SetAppearance(value, "g");
      }
   }
   internal AppearanceStream DownAppearance
   {
      get
      {
         if (downAppearance == null)
         {
            LoadAppearance("u");
         }
         return downAppearance;
      }
      set
      {
         SetAppearance(value, "r");
      }
   }
   internal AppearanceStream FocusAppearance
   {
      get
      {
         if (focusAppearance == null)
         {
            LoadAppearance("sC");
         }
         return focusAppearance;
      }
      set
      {
         SetAppearance(value, "sC");
      }
   }
   internal AppearanceStream PressedAppearance
   {
      get
      {
         if (pressedAppearance == null)
         {
            LoadAppearance("T");
         }
         return pressedAppearance;
      }
      set
      {
         SetAppearance(value, "FS");
      }
   }
   internal AppearanceStream DisabledAppearance
   {
      get
      {
         if (disabledAppearance == null)
         {
            LoadAppearance("o");
         }
         return disabledAppearance;
      }
      set
      {
         SetAppearance(value, "m");
      }
   }
   internal AppearanceStream HoverAppearance
   {
      get
      {
         if (hoverAppearance == null)
         {
            LoadAppearance("d");
         }
         return hoverAppearance;
      }
      set
      {
         SetAppearance(value, "c");
      }
   }
   internal AppearanceStream SelectedAppearance
   {
      get
      {
         if (selectedAppearance == null)
         {
            LoadAppearance("o");
         }
         return selectedAppearance;
      }
      set
      {
         SetAppearance(value, "o");
      }
   }
   internal AppearanceStream ActiveAppearance
   {
      get
      {
         if (activeAppearance == null)
         {
            LoadAppearance("G");
         }
         return activeAppearance;
      }
      set
      {
         SetAppearance(value, "G");
      }
   }
   internal ScreenAnnotation(PdfDictionary dictionary, Page page) : base(dictionary, page)
   {
   }
   /// <summary>
   /// With no bnkv this same object is moved to the page and returned. Otherwise V is added using
   /// bafr() and P using ObjectCopier.atbt, each only when present.
   /// </summary>
   internal override Annotation Clone(Page page, PageInfo pageInfo)
   {
      if (bnkv == null)
      {
         Detach(page);
         aszk(pageInfo, true);
         return this;
      }
      PdfDictionary dictionary = AppearanceBuilder.aszp(bnku);
      PdfObject value = bnku["V"];
      if (value != null)
      {
         dictionary.bagb("V", value.bafr());
      }
      PdfDictionary parent = base.bnku["P"] as PdfDictionary;
      if (parent != null)
      {
         dictionary.bagb("P", ObjectCopier.atbt(parent));
      }
      ScreenAnnotation annotation = new ScreenAnnotation(dictionary, page);
      annotation.aszk(bnkv, false);
      annotation.aszk(pageInfo, true);
      // Each property is read from this annotation, which loads it if needed, and written to the
      // new one through its setter. A null appearance makes the setter remove its entry from the
      // copy.
      annotation.NormalAppearance = NormalAppearance;
      annotation.FocusAppearance = FocusAppearance;
      annotation.RolloverAppearance = RolloverAppearance;
      annotation.DownAppearance = DownAppearance;
      annotation.PressedAppearance = PressedAppearance;
      annotation.HoverAppearance = HoverAppearance;
      annotation.ActiveAppearance = ActiveAppearance;
      annotation.DisabledAppearance = DisabledAppearance;
      annotation.SelectedAppearance = SelectedAppearance;
      return annotation;
   }
   /// <summary>
   /// Works on the fields, not the properties, so streams that were never loaded are not loaded
   /// here and are not given the page.
   /// </summary>
   internal override void Detach(Page page)
   {
      bnkw = page;
      if (normalAppearance != null)
      {
         normalAppearance.arri(page);
      }
      if (rolloverAppearance != null)
      {
         rolloverAppearance.arri(page);
      }
      if (downAppearance != null)
      {
         downAppearance.arri(page);
      }
      if (focusAppearance != null)
      {
         focusAppearance.arri(page);
      }
      if (pressedAppearance != null)
      {
         pressedAppearance.arri(page);
      }
      if (disabledAppearance != null)
      {
         disabledAppearance.arri(page);
      }
      if (hoverAppearance != null)
      {
         hoverAppearance.arri(page);
      }
      if (selectedAppearance != null)
      {
         selectedAppearance.arri(page);
      }
      if (activeAppearance != null)
      {
         activeAppearance.arri(page);
      }
   }
   /// <summary>
   /// Screen annotations build no appearance here.
   /// </summary>
   internal override void Initialize()
   {
   }
   /// <summary>
   /// Does nothing when MK or the entry under key is missing or not a dictionary, which leaves the
   /// cache null so a later read tries again.
   /// </summary>
   private void LoadAppearance(string key)
   {
      PdfDictionary characteristics = base.bnku["MK"] as PdfDictionary;
      if (characteristics != null)
      {
         PdfDictionary dictionary = characteristics[key] as PdfDictionary;
         if (dictionary != null)
         {
            StoreAppearance(AppearanceStream.Create(dictionary, bnkw), key);
         }
      }
   }
   /// <summary>
   /// Null removes the key, then removes the whole subdictionary once it is empty, so no empty one
   /// stays behind. A non-null value is passed through arrg(bnkw) and cached, and its arrh() is
   /// stored under key; the subdictionary is created first when the entry is missing or not a
   /// dictionary.
   /// </summary>
   private void SetAppearance(AppearanceStream appearance, string key)
   {
      string characteristicsKey = StringLookup.bhtt("", 58813);
      if (appearance == null)
      {
         StoreAppearance(null, key);
         PdfDictionary characteristics = bnku[characteristicsKey] as PdfDictionary;
         if (characteristics != null)
         {
            characteristics.bage(key);
            if (characteristics.Count == 0)
            {
               bnku.bage(characteristicsKey);
            }
         }
         return;
      }
      AppearanceStream copy = appearance.arrg(bnkw);
      StoreAppearance(copy, key);
      if (!(bnku[characteristicsKey] is PdfDictionary))
      {
         bnku.bagb(characteristicsKey, new PdfDictionary());
      }
      (bnku[characteristicsKey] as PdfDictionary).bagb(key, copy.arrh());
   }
   /// <summary>
   /// Maps a key string to one of the cached fields; a key with no case leaves every field as it
   /// is.
   /// </summary>
   private void StoreAppearance(AppearanceStream appearance, string key)
   {
      switch (key)
      {
         case "D":
            disabledAppearance = appearance;
            break;
         case "c":
            activeAppearance = appearance;
            break;
         case "d":
            hoverAppearance = appearance;
            break;
         case "g":
            selectedAppearance = appearance;
            break;
         case "T":
            rolloverAppearance = appearance;
            break;
         case "r":
            focusAppearance = appearance;
            break;
         case "o":
            pressedAppearance = appearance;
            break;
         case "N":
            downAppearance = appearance;
            break;
      }
   }
}
