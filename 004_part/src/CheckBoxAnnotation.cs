/*
 * Models a check box widget on a PDF form. Reading IsChecked resolves the state from bnku entries
 * and appearance names, and writing it stores one state name in V, DV and AS. The constructor
 * writes an unchecked state first, then Initialize builds the Off and Yes appearance streams,
 * drawing the mark only in the Yes one. When bnkw is a PdfAcroForm, SetChecked also walks every
 * page's bogr list and updates other CheckBoxAnnotation objects with the same FieldPath, so boxes
 * sharing a field stay consistent. Clone and Detach move the annotation and its appearance objects
 * to another page.
 */
using System;
using System.Drawing;

// Summary:
//     Defines properties of a CheckBox terminal annotation in a PDF document.
internal class CheckBoxAnnotation : FlaggedAnnotation
{
   //
   // Summary:
   //     Gets the Type type of the PDF object.
   public override Bytescout.PDF.AnnotationType Type
   {
      get { return Bytescout.PDF.AnnotationType.CheckBox; }
   }
   //
   // Summary:
   //     Gets or sets whether the check box is checked.
   public bool IsChecked
   {
      get
      {
         // An entry under the key from StringLookup.bhtt wins over everything else: any name other
         // than "Off" or "false" counts as checked, and no appearance lookup happens.
         PdfName state = base.bnku[StringLookup.bhtt("", 60063)] as PdfName;
         if (state != null)
         {
            if (state.bahj() == "Off" || state.bahj() == "false")
            {
               return false;
            }
            return true;
         }
         // Without that entry the state comes from V. When this object has no V, the loop climbs
         // Parent links until a dictionary holds V or has no Parent, and that dictionary's V is
         // used, which may be null.
         PdfName value = base.bnku["V"] as PdfName;
         PdfDictionary parent;
         if (value == null && base.bnku["Parent"] != null)
         {
            parent = (base.bnku["Parent"] as PdfDictionary);
            for (; parent["V"] == null && parent["Parent"] != null; parent = (parent["Parent"] as PdfDictionary))
            {
            }
            value = (parent["V"] as PdfName);
         }
         // A V missing all the way up the chain reads as unchecked.
         if (value != null)
         {
            if (value.bahj() == "Off" || value.bahj() == "false")
            {
               return false;
            }
            // The on-state name starts as "Off", so with no AP entry no V can match it and the box
            // reads unchecked.
            PdfName onState = new PdfName("Off");
            PdfDictionary appearance = base.bnku["AP"] as PdfDictionary;
            if (appearance != null)
            {
               PdfDictionary normal = appearance["N"] as PdfDictionary;
               PdfDictionary down = appearance["D"] as PdfDictionary;
               string[] array = null;
               // Names come from the N subdictionary when it has entries, otherwise from D.
               if (normal != null && normal.Count > 0)
               {
                  array = normal.bagg();
               }
               else
               {
                  if (down != null)
                  {
                     if (down.Count > 0)
                     {
                        array = down.bagg();
                     }
                  }
               }
               // The first of the first two names that is not "Off" becomes the on-state, and
               // "Yes" is assumed when neither qualifies. For example, names ["Off", "Choice1"]
               // give "Choice1", so V = Choice1 reads checked and V = Yes reads unchecked.
               if (array.Length > 0 && array[0] != "Off")
               {
                  onState = new PdfName(array[0]);
               }
               else
               {
                  if (array.Length > 1)
                  {
                     if (array[1] != "Off")
                     {
                        onState = new PdfName(array[1]);
                     }
                     else
                     {
                        onState = new PdfName("Yes");
                     }
                  }
                  else
                  {
                     onState = new PdfName("Yes");
                  }
               }
            }
            if (value.bahj() == onState.bahj())
            {
               return true;
            }
            else
            {
               return false;
            }
         }
         else
         {
            return false;
         }
      }
      set
      {
         this.SetChecked(value);
      }
   }
   /// <summary>
   /// Writes the same state name into V, DV and AS of this box, then brings other check boxes with
   /// the same FieldPath on the form into line.
   /// </summary>
   private void SetChecked(bool check)
   {
      // An empty name here means no on-state was found; unlike the getter, there is no "Yes"
      // fallback at this stage.
      PdfName onState = new PdfName("");
      PdfDictionary appearance = base.bnku["AP"] as PdfDictionary;
      if (appearance != null)
      {
         PdfDictionary normal = appearance["N"] as PdfDictionary;
         PdfDictionary down = appearance["D"] as PdfDictionary;
         string[] array = null;
         if (normal != null && normal.Count > 0)
         {
            array = normal.bagg();
         }
         else
         {
            if (down != null)
            {
               if (down.Count > 0)
               {
                  array = down.bagg();
               }
            }
         }
         if (array.Length > 0)
         {
            if (array[0] != "Off")
            {
               onState = new PdfName(array[0]);
            }
            else
            {
               if (array.Length > 1)
               {
                  if (array[1] != "Off")
                  {
                     onState = new PdfName(array[1]);
                  }
               }
            }
         }
      }
      if (check)
      {
         // With no on-state name, "Yes" is written, but onState stays empty for the sibling
         // comparison below.
         if (onState.bahj() == "")
         {
            PdfName yes = new PdfName("Yes");
            base.bnku.bagb("V", yes);
            base.bnku.bagb("DV", yes);
            base.bnku.bagb("AS", yes);
         }
         else
         {
            base.bnku.bagb("V", onState);
            base.bnku.bagb("DV", onState);
            base.bnku.bagb("AS", onState);
         }
      }
      else
      {
         PdfName off = new PdfName("Off");
         base.bnku.bagb("V", off);
         base.bnku.bagb("DV", off);
         base.bnku.bagb("AS", off);
      }
      // Siblings are updated only when bnkw is a PdfAcroForm; otherwise only this box changes.
      if (base.bnkw is PdfAcroForm)
      {
         PdfAcroForm form = (PdfAcroForm)(object)base.bnkw;
         for (int i = 0; i < form.bnho; i++)
         {
            PageInfo pageInfo = form.aslu(i);
            for (int j = 0; j < pageInfo.bogr.Count; j++)
            {
               if (pageInfo.bogr[j] is CheckBoxAnnotation)
               {
                  CheckBoxAnnotation checkBox = (CheckBoxAnnotation)pageInfo.bogr[j];
                  // Reference inequality skips this box itself, and matching is by FieldPath
                  // string.
                  if (checkBox != this && ((PdfAnnotation)checkBox).FieldPath == ((PdfAnnotation)this).FieldPath)
                  {
                     // The sibling's on-state is found by the same N-then-D, first-two-names rule,
                     // and is empty when none is found.
                     PdfName otherState = new PdfName("");
                     appearance = (checkBox.bnku["AP"] as PdfDictionary);
                     if (appearance != null)
                     {
                        PdfDictionary otherNormal = appearance["N"] as PdfDictionary;
                        PdfDictionary otherDown = appearance["D"] as PdfDictionary;
                        string[] array2 = null;
                        if (otherNormal != null && otherNormal.Count > 0)
                        {
                           array2 = otherNormal.bagg();
                        }
                        else
                        {
                           if (otherDown != null)
                           {
                              if (otherDown.Count > 0)
                              {
                                 array2 = otherDown.bagg();
                              }
                           }
                        }
                        if (array2.Length > 0)
                        {
                           if (array2[0] != "Off")
                           {
                              otherState = new PdfName(array2[0]);
                           }
                           else
                           {
                              if (array2.Length > 1)
                              {
                                 if (array2[1] != "Off")
                                 {
                                    otherState = new PdfName(array2[1]);
                                 }
                              }
                           }
                        }
                     }
                     // Siblings with the same non-empty on-state mirror this box. Example: A and B
                     // with on-state "1" and C with "2"; checking A sets A and B to "1" and C to
                     // "Off", and unchecking A turns A and B off while C keeps its state.
                     if (otherState.bahj() != "" && otherState.bahj() == onState.bahj())
                     {
                        if (check)
                        {
                           checkBox.bnku.bagb("V", onState);
                           checkBox.bnku.bagb("DV", onState);
                           checkBox.bnku.bagb("AS", onState);
                        }
                        else
                        {
                           PdfName off = new PdfName("Off");
                           checkBox.bnku.bagb("V", off);
                           checkBox.bnku.bagb("DV", off);
                           checkBox.bnku.bagb("AS", off);
                        }
                     }
                     else
                     {
                        // A sibling with a different or empty on-state is turned off only when
                        // checking. When this box had no on-state name, every sibling lands here,
                        // because the comparison uses the empty onState rather than the written
                        // "Yes".
                        if (check)
                        {
                           PdfName off = new PdfName("Off");
                           checkBox.bnku.bagb("V", off);
                           checkBox.bnku.bagb("DV", off);
                           checkBox.bnku.bagb("AS", off);
                        }
                     }
                  }
               }
            }
         }
      }
   }

   // Summary:
   //     Initializes a new instance of the CheckBoxAnnotation class.
   //
   // Parameters:
   //   x:
   //     Leftmost coordinate of the field.
   //
   //   y:
   //     Topmost coordinate of the field.
   //
   //   width:
   //     Width of the field.
   //
   //   height:
   //     Height of the field.
   //
   //   fieldName:
   //     Name of the form field (for example, entryName.phoneNumber.home).
   public CheckBoxAnnotation(float x, float y, float width, float height, string fieldName) : base(x, y, width, height, fieldName, null)
   {
      this.bntw.bnlf = new RgbColor(0, 0, 0);
      // IsChecked runs before Initialize. The unchecked path writes "Off" to V, DV and AS without
      // looking at appearance names, and Initialize then adds the Off and Yes streams.
      this.IsChecked = false;
      this.Initialize();
   }

   //
   // Summary:
   //     Initializes a new instance of the CheckBoxAnnotation class.
   //
   // Parameters:
   //   bounds:
   //     Rectangle that bounds the field.
   //
   //   fieldName:
   //     Name of the form field (for example, entryName.phoneNumber.home).
   public CheckBoxAnnotation(RectangleF bounds, string fieldName) : this(bounds.Left, bounds.Top, bounds.Width, bounds.Height, fieldName)
   {
   }

   /// <summary>
   /// This constructor calls neither Initialize nor SetChecked, so existing values in the
   /// dictionary are left as they are.
   /// </summary>
   internal CheckBoxAnnotation(PdfDictionary dictionary, Page page) : base(dictionary, page)
   {
   }

   /// <summary>
   /// With no bnkv the same object is moved: Detach points it at the new page and this is returned.
   /// Otherwise a new dictionary is built with AppearanceBuilder.aszp and CopyDictionaryEntries and
   /// wrapped in a new CheckBoxAnnotation, before CopyStateTo(this, annotation) runs.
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
      CopyDictionaryEntries(bnku, dictionary);
      CheckBoxAnnotation annotation = new CheckBoxAnnotation(dictionary, page);
      annotation.aszk(bnkv, false);
      annotation.aszk(pageInfo, true);
      CopyStateTo(this, annotation);
      return annotation;
   }

   /// <summary>
   /// Sets bnkw to page, then calls arri(page) on each geometry member and appearance property that
   /// is not null, skipping the null ones.
   /// </summary>
   internal override void Detach(Page page)
   {
      bnkw = page;
      if (((IAnnotationGeometry)this).bntl != null)
      {
         ((IAnnotationGeometry)this).bntl.arri(page);
      }
      if (bntm != null)
      {
         bntm.arri(page);
      }
      if (bntn != null)
      {
         bntn.arri(page);
      }
      if (bnto != null)
      {
         bnto.arri(page);
      }
      if (bntp != null)
      {
         bntp.arri(page);
      }
      if (bntq != null)
      {
         bntq.arri(page);
      }
      if (bntr != null)
      {
         bntr.arri(page);
      }
      if (bnts != null)
      {
         bnts.arri(page);
      }
      if (bntt != null)
      {
         bntt.arri(page);
      }
      if (bntu != null)
      {
         bntu.arri(page);
      }
      if (NormalAppearance != null)
      {
         NormalAppearance.arri(page);
      }
      if (DownAppearance != null)
      {
         DownAppearance.arri(page);
      }
      if (RolloverAppearance != null)
      {
         RolloverAppearance.arri(page);
      }
      if (AlternateAppearance != null)
      {
         AlternateAppearance.arri(page);
      }
      if (((IAnnotationGeometry)this).bntk != null)
      {
         ((IAnnotationGeometry)this).bntk.arri(page);
      }
   }
   /// <summary>
   /// Builds two streams of the same size with the identity matrix [1 0 0 1 0 0]. Both get
   /// background, then border, and only the on stream gets the mark, drawn last so it paints over
   /// them. They are stored in N under "Off" and "Yes", the name pair that IsChecked and SetChecked
   /// later scan for.
   /// </summary>
   internal override void Initialize()
   {
      PdfDictionary appearance = new PdfDictionary();
      PdfDictionary normal = new PdfDictionary();
      ContentStream offStream = new ContentStream(((IAnnotationGeometry)this).bnte, ((IAnnotationGeometry)this).bntf, new float[]
      {
         1f,
         0f,
         0f,
         1f,
         0f,
         0f
      });
      ContentStream onStream = new ContentStream(((IAnnotationGeometry)this).bnte, ((IAnnotationGeometry)this).bntf, new float[]
      {
         1f,
         0f,
         0f,
         1f,
         0f,
         0f
      });
      this.DrawBackground(offStream);
      this.DrawBorder(offStream);
      this.DrawBackground(onStream);
      this.DrawBorder(onStream);
      this.DrawCheckMark(onStream);
      normal.bagb("Off", offStream.avyy());
      normal.bagb("Yes", onStream.avyy());
      appearance.bagb("N", normal);
      base.bnku.bagb("AP", appearance);
   }

   /// <summary>
   /// Draws the text "8" in ZapfDingbats inside the rectangle from (0, 0) sized bnte by bntf, using
   /// round caps and joins, with a brush of bnth or black when bnth is null.
   /// </summary>
   private void DrawCheckMark(ContentStream stream)
   {
      PdfResources resources = new PdfResources();
      resources.bofi = LineCap.Round;
      resources.bofj = LineJoin.Round;
      BrushBase brush;
      if (((IAnnotationGeometry)this).bnth == null)
      {
         brush = new ColorBrush(new RgbColor(0, 0, 0));
      }
      else
      {
         brush = new ColorBrush(((IAnnotationGeometry)this).bnth);
      }
      // The font size is the smaller of bnte and bntf less 2, so 20 and 14 give 12; sides of 2 or
      // less give a size of zero or below.
      float num = (float)Math.Min((double)((IAnnotationGeometry)this).bnte, (double)((IAnnotationGeometry)this).bntf) - 2f;
      FontMetrics font = new FontMetrics(Bytescout.PDF.StandardFonts.ZapfDingbats, num);
      stream.auej("8", font, brush, new RectangleF(0f, 0f, ((IAnnotationGeometry)this).bnte, ((IAnnotationGeometry)this).bntf), resources);
   }
}
