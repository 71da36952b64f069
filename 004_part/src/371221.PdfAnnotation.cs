/*
 * Wraps an annotation dictionary and exposes its entries as properties. Strings read back as ""
 * when absent, and most null writes are ignored. Visibility flags are single bits of a number that
 * may be inherited from parent dictionaries. The four appearance states are cached in fields,
 * loaded lazily from a nested dictionary and written back as page-bound clones. Static and drawing
 * helpers let subclasses copy entries and state into a new dictionary and paint a background and a
 * border style into a content stream.
 */
using System;
using System.Drawing;
using System.Text;

/// <summary>
/// Base class of annotations that are kept as field dictionaries.
/// </summary>
///
internal abstract class PdfAnnotation : IAnnotationGeometry
{
   #region Private Fields

   private AppearanceState _normalAppearance;
   private AppearanceState _downAppearance;
   private AppearanceState _rolloverAppearance;
   private AppearanceState _alternateAppearance;
   private string _contents;

   #endregion

   #region Properties

   /// <summary>
   /// Held only in this object; nothing here writes it to the dictionary.
   /// </summary>
   public string Contents
   {
      get
      {
         return _contents;
      }
      internal set
      {
         _contents = value;
      }
   }

   /// <summary>
   /// Returns "" when the entry is missing or not a string. Assigning null leaves the entry
   /// unchanged.
   /// </summary>
   public string Name
   {
      get
      {
         PdfString name = Dictionary[StringLookup.Get("", 61497)] as PdfString;
         if (name != null)
         {
            return name.GetValue();
         }
         return "";
      }
      internal set
      {
         if (value == null)
         {
            return;
         }
         Dictionary.SetItem(StringLookup.Get("", 57964), new PdfString(value, false));
      }
   }

   /// <summary>
   /// Full path of the field, built from the names of its parents.
   /// </summary>
   public string FieldPath
   {
      // Starts from the own title, or from a FieldWidget's non-empty FieldName, then climbs the
      // parent chain and prepends each titled parent followed by the looked-up separator. Untitled
      // parents add nothing. With own title c and parents b then a, the result is a, separator, b,
      // separator, c.
      get
      {
         StringBuilder path = new StringBuilder();
         PdfString title = Dictionary[StringLookup.Get("", 60097)] as PdfString;
         if (title != null)
         {
            path.Append(title.GetValue());
         }
         else
         {
            FieldWidget widget = this as FieldWidget;
            if (widget != null && widget.FieldName != "")
            {
               path.Append(widget.FieldName);
            }
         }

         PdfDictionary parent = Dictionary[StringLookup.Get("", 62785)] as PdfDictionary;
         while (parent != null)
         {
            PdfString parentTitle = parent[StringLookup.Get("", 60097)] as PdfString;
            if (parentTitle != null)
            {
               path.Insert(0, parentTitle.GetValue() + StringLookup.Get("", 58135));
            }
            parent = parent[StringLookup.Get("", 62785)] as PdfDictionary;
         }
         return path.ToString();
      }
      internal set
      {
         if (value == null)
         {
            return;
         }
         // Only the segment after the last dot names this dictionary. A value that ends in a dot,
         // or an empty string, removes the entry instead. Null changes nothing.
         string[] parts = value.Split('.');
         if (parts[parts.Length - 1] != "")
         {
            string suffix = "";
            // When both entries exist, the second one keeps whatever text remains once the current
            // name is removed. For instance, texts "x" and "x_1" with the new path "p.y" become
            // "y" and "y_1".
            if (Dictionary[StringLookup.Get("", 62735)] != null && Dictionary[StringLookup.Get("", 58010)] != null)
            {
               string current = Dictionary[StringLookup.Get("", 62735)].ToString();
               suffix = Dictionary[StringLookup.Get("", 58010)].ToString().Replace(current, "");
            }
            Dictionary.SetItem(StringLookup.Get("", 62735), new PdfString(parts[parts.Length - 1], false));
            if (Dictionary[StringLookup.Get("", 58010)] != null)
            {
               Dictionary.SetItem(StringLookup.Get("", 58010), new PdfString(parts[parts.Length - 1] + suffix, false));
            }
         }
         else
         {
            Dictionary.RemoveItem(StringLookup.Get("", 62735));
         }

         PdfDictionary parent = Dictionary[StringLookup.Get("", 60097)] as PdfDictionary;
         for (int i = parts.Length - 2; i >= 0; i--)
         {
            if (parent == null)
            {
               return;
            }
            parent.SetItem(StringLookup.Get("", 62735), new PdfString(parts[i], false));
         }
      }
   }

   internal string Label
   {
      get
      {
         PdfString label = Dictionary[StringLookup.Get("", 62485)] as PdfString;
         if (label != null)
         {
            return label.GetValue();
         }
         return "";
      }
      set
      {
         // Null becomes "", so the setter always writes an entry.
         if (value == null)
         {
            value = "";
         }
         Dictionary.SetItem(StringLookup.Get("", 61831), new PdfString(value, false));
      }
   }

   /// <summary>
   /// Bits are 1-based positions in FlagBits: IsInvisible is bit 1 (value 1), IsHidden is bit 2
   /// (value 2) and IsPrintable is bit 3 (value 4).
   /// </summary>
   public override bool IsInvisible
   {
      get
      {
         return GetFlagBit(1);
      }
      set
      {
         SetFlagBit(1, value);
      }
   }

   public bool IsHidden
   {
      get
      {
         return GetFlagBit(2);
      }
      set
      {
         SetFlagBit(2, value);
      }
   }

   public bool IsPrintable
   {
      get
      {
         return GetFlagBit(3);
      }
      set
      {
         SetFlagBit(3, value);
      }
   }

   /// <summary>
   /// Each getter loads from the appearance dictionary only while its cached field is null, so a
   /// missing entry is looked up again on every read. The setters go through StoreAppearance.
   /// </summary>
   public AppearanceState NormalAppearance
   {
      get
      {
         if (_normalAppearance == null)
         {
            LoadAppearance(StringLookup.Get("", 57809));
         }
         return _normalAppearance;
      }
      set
      {
         StoreAppearance(value, StringLookup.Get("", 60297));
      }
   }

   public AppearanceState DownAppearance
   {
      get
      {
         if (_downAppearance == null)
         {
            LoadAppearance(StringLookup.Get("", 59885));
         }
         return _downAppearance;
      }
      set
      {
         StoreAppearance(value, StringLookup.Get("", 60483));
      }
   }

   public AppearanceState RolloverAppearance
   {
      get
      {
         if (_rolloverAppearance == null)
         {
            LoadAppearance(StringLookup.Get("", 59600));
         }
         return _rolloverAppearance;
      }
      set
      {
         StoreAppearance(value, StringLookup.Get("", 60896));
      }
   }

   public AppearanceState AlternateAppearance
   {
      get
      {
         if (_alternateAppearance == null)
         {
            LoadAppearance(StringLookup.Get("", 63516));
         }
         return _alternateAppearance;
      }
      set
      {
         StoreAppearance(value, StringLookup.Get("", 61257));
      }
   }

   internal string Subject
   {
      get
      {
         PdfString subject = Dictionary[StringLookup.Get("", 62448)] as PdfString;
         if (subject != null)
         {
            return subject.GetValue();
         }
         return "";
      }
      set
      {
         if (value == null)
         {
            return;
         }
         Dictionary.SetItem(StringLookup.Get("", 63428), new PdfString(value, false));
      }
   }

   /// <summary>
   /// Flag bits of the field, taken from the nearest parent that defines them.
   /// </summary>
   internal uint FlagBits
   {
      get
      {
         // Uses the own number entry; otherwise it walks up the parents until one has the entry or
         // has no parent, and returns 0 when none is found. The setter always writes to this
         // dictionary, so after any write the own value hides the inherited one.
         NumberObject number = Dictionary[StringLookup.Get("", 61142)] as NumberObject;
         if (number == null && Dictionary[StringLookup.Get("", 63094)] != null)
         {
            PdfDictionary parent = Dictionary[StringLookup.Get("", 63094)] as PdfDictionary;
            while (parent[StringLookup.Get("", 61142)] == null && parent[StringLookup.Get("", 63094)] != null)
            {
               parent = parent[StringLookup.Get("", 63094)] as PdfDictionary;
            }
            number = parent[StringLookup.Get("", 61142)] as NumberObject;
         }
         if (number == null)
         {
            return 0u;
         }
         return (uint)number.GetValue();
      }
      set
      {
         Dictionary.SetItem(StringLookup.Get("", 63444), new NumberObject(value));
      }
   }

   #endregion

   #region Friend Functions

   internal PdfAnnotation(float left, float top, float width, float height, string name, Page page)
      : base(left, top, width, height, page)
   {
      // Null and empty names both throw. The name is stored after the base constructor has run.
      if (string.IsNullOrEmpty(name))
      {
         throw new ArgumentNullException(StringLookup.Get("", 59167));
      }
      Name = name;
   }

   /// <summary>
   /// Wraps an existing dictionary without writing to it.
   /// </summary>
   internal PdfAnnotation(PdfDictionary data, Page page) : base(data, page)
   {
   }

   /// <summary>
   /// Clones each listed entry that is present. The shared dictionary below is passed as the same
   /// object, while the popup and the last entry get copies made by ClonePopup and ObjectCopier.
   /// </summary>
   internal static void CopyDictionaryEntries(PdfDictionary source, PdfDictionary target)
   {
      string[] keys = new string[]
      {
         StringLookup.Get("", 58893),
         StringLookup.Get("", 60742),
         StringLookup.Get("", 57636),
         StringLookup.Get("", 62714),
         StringLookup.Get("", 62160),
         StringLookup.Get("", 62959),
         StringLookup.Get("", 60703),
         StringLookup.Get("", 59904)
      };
      for (int i = 0; i < keys.Length; i++)
      {
         PdfObject item = source[keys[i]];
         if (item != null)
         {
            target.SetItem(keys[i], item.Clone());
         }
      }

      PdfDictionary shared = source[StringLookup.Get("", 58742)] as PdfDictionary;
      if (shared != null)
      {
         target.SetItem(StringLookup.Get("", 58742), shared);
      }

      PdfDictionary popup = source[StringLookup.Get("", 60734)] as PdfDictionary;
      if (popup != null)
      {
         target.SetItem(StringLookup.Get("", 60734), PopupAnnotation.ClonePopup(popup));
      }

      PdfDictionary copied = source[StringLookup.Get("", 61189)] as PdfDictionary;
      if (copied != null)
      {
         target.SetItem(StringLookup.Get("", 61189), ObjectCopier.Copy(copied));
      }
   }

   /// <summary>
   /// Draws the same as the private version in SignatureAnnotation: it fills the full box, or
   /// nothing when BackgroundColor is null.
   /// </summary>
   internal void DrawBackground(ContentStream stream)
   {
      if (BackgroundColor != null)
      {
         BrushBase brush = new ColorBrush(BackgroundColor);
         stream.FillRectangle(brush, new RectangleF(0f, 0f, Width, Height));
      }
   }

   /// <summary>
   /// Insets the stroke by half the pen width and draws an underline on its own. It dashes only
   /// Dashed frames, adds gray lines for Beveled and fills the light gray band for Beveled and
   /// Inset. Every other style returns after the frame.
   /// </summary>
   internal void DrawBorder(ContentStream stream)
   {
      if (BorderColor == null)
      {
         return;
      }
      DrawingPen pen = new SolidPen(BorderColor);
      pen.Width = Border.Width;

      if (Border.Style == BorderKind.Underline)
      {
         stream.DrawLine(pen, 0f, Height - pen.Width / 2f, Width, Height - pen.Width / 2f);
         return;
      }

      RectangleF rect = new RectangleF(pen.Width / 2f, pen.Width / 2f, Width - pen.Width, Height - pen.Width);
      if (Border.Style == BorderKind.Dashed)
      {
         pen.DashPattern = Border.DashPattern;
      }
      stream.DrawRectangle(pen, rect);

      if (Border.Style == BorderKind.Beveled)
      {
         DrawingPen shadowPen = new SolidPen(new RgbColor(128, 128, 128));
         shadowPen.Width = Border.Width;
         stream.DrawLine(shadowPen, shadowPen.Width, 1.5f * shadowPen.Width, Width - shadowPen.Width, 1.5f * shadowPen.Width);
         stream.DrawLine(shadowPen, 1.5f * shadowPen.Width, 1.5f * shadowPen.Width, 1.5f * shadowPen.Width, Height - shadowPen.Width);
      }

      if (Border.Style != BorderKind.Beveled && Border.Style != BorderKind.Inset)
      {
         return;
      }

      float borderWidth = Border.Width;
      DrawingPath path = new DrawingPath();
      path.StartFigure(borderWidth, Height - borderWidth);
      path.AddLineToPolygon(2f * borderWidth, Height - 2f * borderWidth);
      path.AddLineToPolygon(Width - 2f * borderWidth, Height - 2f * borderWidth);
      path.AddLineToPolygon(Width - 2f * borderWidth, 2f * borderWidth);
      path.AddLineToPolygon(Width - borderWidth, borderWidth);
      path.AddLineToPolygon(Width - borderWidth, Height - borderWidth);
      path.CloseFigure();

      BrushBase brush = new ColorBrush(new RgbColor(192, 192, 192));
      stream.FillPath(brush, path);
   }

   /// <summary>
   /// Each assignment goes through the target's setters. The appearance setters clone the source
   /// state for the target's Page and write it into the target's dictionary. Reading the source
   /// getters may first load the source's appearances.
   /// </summary>
   internal static void CopyStateTo(PdfAnnotation source, PdfAnnotation target)
   {
      target.EnterAction = source.EnterAction;
      target.ExitAction = source.ExitAction;
      target.MouseDownAction = source.MouseDownAction;
      target.MouseUpAction = source.MouseUpAction;
      target.FocusAction = source.FocusAction;
      target.BlurAction = source.BlurAction;
      target.PageOpenAction = source.PageOpenAction;
      target.PageCloseAction = source.PageCloseAction;
      target.PageVisibleAction = source.PageVisibleAction;
      target.NormalAppearance = source.NormalAppearance;
      target.DownAppearance = source.DownAppearance;
      target.RolloverAppearance = source.RolloverAppearance;
      target.AlternateAppearance = source.AlternateAppearance;
      target.Popup = source.Popup;
   }

   #endregion

   #region Private Functions

   /// <summary>
   /// Shifts the wanted bit to the bottom and tests it. FlagBits 6 with bit 2 gives 6 &gt;&gt; 1 =
   /// 3, and 3 % 2 = 1, so the result is true.
   /// </summary>
   private bool GetFlagBit(byte bit)
   {
      return (FlagBits >> (bit - 1)) % 2u != 0u;
   }

   /// <summary>
   /// Read-modify-write through FlagBits, so inherited flags are written into this dictionary along
   /// with the changed bit. Clearing bit 3 ANDs with uint.MaxValue XOR 4, which keeps every other
   /// bit.
   /// </summary>
   private void SetFlagBit(byte bit, bool value)
   {
      if (value)
      {
         FlagBits |= 1u << (bit - 1);
         return;
      }
      FlagBits &= uint.MaxValue ^ (1u << (bit - 1));
   }

   /// <summary>
   /// A missing appearance dictionary or entry, or an entry of another type, leaves the cache null.
   /// </summary>
   private void LoadAppearance(string key)
   {
      PdfDictionary appearances = Dictionary[StringLookup.Get("", 62065)] as PdfDictionary;
      if (appearances == null)
      {
         return;
      }
      PdfDictionary entry = appearances[key] as PdfDictionary;
      if (entry == null)
      {
         return;
      }
      AssignAppearance(new AppearanceState(entry, Page), key);
   }

   /// <summary>
   /// Null clears the cache and the entry, and removes the whole appearance dictionary once it is
   /// empty. Otherwise the state is cloned for this annotation's Page, cached and stored. The
   /// appearance dictionary is created first when its entry is absent or not a dictionary.
   /// </summary>
   private void StoreAppearance(AppearanceState value, string key)
   {
      if (value == null)
      {
         AssignAppearance(null, key);
         PdfDictionary appearances = Dictionary[StringLookup.Get("", 61895)] as PdfDictionary;
         if (appearances == null)
         {
            return;
         }
         appearances.RemoveItem(key);
         if (appearances.Count == 0)
         {
            Dictionary.RemoveItem(StringLookup.Get("", 61895));
         }
         return;
      }

      AppearanceState copy = (AppearanceState)value.CloneForPage(Page);
      AssignAppearance(copy, key);
      if (!(Dictionary[StringLookup.Get("", 61895)] is PdfDictionary))
      {
         Dictionary.SetItem(StringLookup.Get("", 61895), new PdfDictionary());
      }
      (Dictionary[StringLookup.Get("", 61895)] as PdfDictionary).SetItem(key, copy.GetObject());
   }

   /// <summary>
   /// Maps the key to one of the four cache fields; an unmatched key changes nothing.
   /// </summary>
   private void AssignAppearance(AppearanceState value, string key)
   {
      if (key == StringLookup.Get("", 63227))
      {
         _normalAppearance = value;
      }
      else if (key == StringLookup.Get("", 57890))
      {
         _downAppearance = value;
      }
      else if (key == StringLookup.Get("", 58086))
      {
         _rolloverAppearance = value;
      }
      else if (key == StringLookup.Get("", 63443))
      {
         _alternateAppearance = value;
      }
   }

   #endregion
}
