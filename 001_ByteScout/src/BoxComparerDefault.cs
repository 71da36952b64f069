using System.Collections.Generic;

partial class BoxComparerDefault : IComparer<BoundingBox>
{
   /// <summary>
   /// Default tolerance for this comparer.
   /// </summary>
   internal double Tolerance = 20d;

   /// <summary>
   /// Orders boxes in column order: by left, then by top; values within Tolerance * 0.01 count
   /// as equal, as in BoundingBox.CompareTo.
   /// </summary>
   public int Compare(BoundingBox first, BoundingBox second)
   {
      Sign2 horizontal = PdfUtil.CompareWithTolerance(first.Left, second.Left, this.Tolerance * 0.01);
      if (horizontal != Sign2.Zero)
      {
         return horizontal == Sign2.Positive ? 1 : -1;
      }
      Sign2 vertical = PdfUtil.CompareWithTolerance(first.Top, second.Top, this.Tolerance * 0.01);
      if (vertical != Sign2.Zero)
      {
         return vertical == Sign2.Positive ? 1 : -1;
      }
      return 0;
   }
}
