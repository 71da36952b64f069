/*
 * Copies a ring's bit and point lists into arrays, leaving out the last element of each, and
 * stores for every kept point its angle around the center in radians, wrapped to start at zero.
 */
using System.Collections.Generic;

internal class SweepSegment
{
  public static readonly float TwoPi = 6.28318548f;
  public BitRow bits;
  public float[] angles;
  public GridPoint[] points;

  public SweepSegment(GridPoint center, LinkedList<bool> bitList, LinkedList<GridPoint> pointList)
  {
    this.bits = new BitRow(bitList.Count - 1);
    int bitIndex = 0;
    foreach (bool bit in bitList)
    {
      if (bitIndex != bitList.Count - 1)
        this.bits[bitIndex++] = bit;
      else
        break;
    }
    this.points = new GridPoint[pointList.Count - 1];
    this.angles = new float[pointList.Count - 1];
    int pointIndex = 0;
    foreach (GridPoint point in pointList)
    {
      if (pointIndex != pointList.Count - 1)
      {
        Offset offset = point - center;
        // Example: a negated angle of −1.0 becomes about 5.283 after adding TwoPi.
        float angle = -offset.Angle;
        if ((double) angle < 0.0)
          angle += SweepSegment.TwoPi;
        this.angles[pointIndex] = angle;
        this.points[pointIndex++] = point;
      }
      else
        break;
    }
  }
}
