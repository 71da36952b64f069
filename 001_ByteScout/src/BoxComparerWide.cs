using System.Collections.Generic;

partial class BoxComparerWide : IComparer<BoundingBox>
{
   /// <summary>
   /// Wider tolerance for this comparer.
   /// </summary>
   internal double Tolerance = 30d;

   /// <summary>
   /// Orders boxes as BoxComparerMedium does (column order), with this comparer's tolerance.
   /// </summary>
   public int Compare(BoundingBox first, BoundingBox second)
   {
      return new BoxComparerMedium { Tolerance = this.Tolerance }.Compare(first, second);
   }
}
