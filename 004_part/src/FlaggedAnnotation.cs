/// <summary>
/// Base for button-type form annotations: the constructor for new annotations writes FT as Btn, and
/// each boolean property reads or writes one bit of FlagBits, with bits counted from 1.
/// </summary>
internal abstract class FlaggedAnnotation : PdfAnnotation
{
   internal bool IsReadOnly
   {
      get
      {
         return this.GetFlag(15);
      }
      set
      {
         this.SetFlag(15, value);
      }
   }
   internal bool IsRequired
   {
      get
      {
         return this.GetFlag(16);
      }
      set
      {
         this.SetFlag(16, value);
      }
   }
   internal bool IsNoExport
   {
      get
      {
         return this.GetFlag(17);
      }
      set
      {
         this.SetFlag(17, value);
      }
   }

   internal bool IsRadiosInUnison
   {
      get
      {
         return this.GetFlag(26);
      }
      set
      {
         this.SetFlag(26, value);
      }
   }

   internal FlaggedAnnotation(float x, float y, float width, float height, string fieldName, Page page) : base(x, y, width, height, fieldName, page)
   {
      base.bnku.bagb("FT", new PdfName("Btn"));
   }

   internal FlaggedAnnotation(PdfDictionary dictionary, Page page) : base(dictionary, page)
   {
   }

   /// <summary>
   /// Bit numbers are 1-based: bit 15 shifts by 14 for mask 0x4000, and bit 26 shifts by 25 for
   /// mask 0x2000000.
   /// </summary>
   private bool GetFlag(byte bit)
   {
      return (this.FlagBits >> (int)(bit - 1) & 1u) != 0u;
   }

   /// <summary>
   /// Setting ORs the mask in and clearing ANDs with its complement, so the other bits stay
   /// unchanged.
   /// </summary>
   private void SetFlag(byte bit, bool value)
   {
      if (value)
      {
         this.FlagBits |= 1u << (int)(bit - 1);
         return;
      }
      this.FlagBits &= ~(1u << (int)(bit - 1));
   }
}
