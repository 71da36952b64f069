using System.Collections.Generic;

partial class BoxComparerWide : IComparer<BoundingBox>
{
   /// <summary>
   /// Wider tolerance for this comparer.
   /// </summary>
   internal double Tolerance = 30d;
}
