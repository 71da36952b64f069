using System.Collections.Generic;

partial class BoxComparerFine : IComparer<BoundingBox>
{
   /// <summary>
   /// Default tolerance for this comparer.
   /// </summary>
   internal double Tolerance = 20d;
}
