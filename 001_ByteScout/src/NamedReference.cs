/*
 * Holds a named reference's sheet name, address and value type, each readable and settable without
 * checks. The only constructor assigns all three fields, so the field initializers (a DecodeString
 * result for each string and Region2.Formatted) are replaced in every instance.
 */
using System;

internal class NamedReference
{
   private Region2 valueType = Region2.Formatted;

   private string sheetName = ResourceStrings.DecodeString("", 59802);

   private string address = ResourceStrings.DecodeString("", 59469);


   public NamedReference(string sheetName, string address, Region2 valueType)
   {
      this.sheetName = sheetName;
      this.address = address;
      this.valueType = valueType;
   }

   public Region2 ValueType
   {
      get
      {
         return valueType;
      }
      set
      {
         valueType = value;
      }
   }

   public string SheetName
   {
      get
      {
         return sheetName;
      }
      set
      {
         sheetName = value;
      }
   }

   public string Address
   {
      get
      {
         return address;
      }
      set
      {
         address = value;
      }
   }
}
