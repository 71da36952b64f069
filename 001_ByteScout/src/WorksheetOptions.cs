/// <summary>
/// Holds six private fields, each exposed by a get/set property that stores and returns the value
/// as given, with no checks. Some property names differ from their field or type names: Formula
/// holds a Relationship, Validation a DrawingAnchor, and Format a DocumentProperties, while Title2
/// and Index2 wrap title and index.
/// </summary>
internal class WorksheetOptions
{
   private string title;
   private int index;
   private Relationship formula;
   private string label;
   private DrawingAnchor validation;
   private DocumentProperties format;

   public string Title2
   {
      get
      {
         return this.title;
      }
      set
      {
         this.title = value;
      }
   }

   public int Index2
   {
      get
      {
         return index;
      }
      set
      {
         index = value;
      }
   }

   public Relationship Formula
   {
      get
      {
         return this.formula;
      }
      set
      {
         this.formula = value;
      }
   }

   internal DrawingAnchor Validation
   {
      get
      {
         return this.validation;
      }
      set
      {
         this.validation = value;
      }
   }

   public string Label
   {
      get
      {
         return this.label;
      }
      set
      {
         this.label = value;
      }
   }

   public DocumentProperties Format
   {
      get
      {
         return this.format;
      }
      set
      {
         this.format = value;
      }
   }
}
