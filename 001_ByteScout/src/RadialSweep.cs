/*
 * Interpolates a radius around a center from angle-sorted samples and walks closed pixel rings
 * around that center, one per scale, recording each pixel and the analyzer's Overlaps bit for it.
 * The constructor fills every sample's radius, which Interpolate and BuildSweeps then read.
 * BuildSweeps calls Interpolate at each vertex angle, joins consecutive vertices with TraceLine,
 * closes each ring on its first vertex and wraps the lists in SweepSegment objects.
 */
using System;
using System.Collections.Generic;

internal class RadialSweep
{
  private BitmapAnalyzer analyzer;
  public FloatPoint center;
  private SweepSample[] samples;

  public RadialSweep(BitmapAnalyzer analyzer, GridPoint center, SweepSample[] samples)
  {
    this.analyzer = analyzer;
    this.center = (FloatPoint) center;
    this.samples = samples;
    foreach (SweepSample sample in samples)
    {
      sample.radius = (sample.position - center).Length + sample.padding;
    }
  }

  public void Interpolate(float angle, out float radius, out float moduleSize, out float rowHeight, out float columnWidth)
  {
    // The scan finds the first sample at or beyond angle and wraps to sample 0 past the last one,
    // so previous and next bracket the angle; samples must be in ascending angle order.
    int next = 0;
    while (next < this.samples.Length && samples[next].angle < (double) angle)
      ++next;
    if (next == this.samples.Length)
      next = 0;
    int previous = (next - 1 + this.samples.Length) % this.samples.Length;
    float startAngle = this.samples[previous].angle;
    float endAngle = this.samples[next].angle;
    if (next < previous)
      endAngle += 360f;
    float span = endAngle - startAngle;
    // For samples at 0, 90, 180 and 270, angle 0 gets previous 270 and endAngle 360, so angle
    // becomes 360 and the radius equals sample 0's radius.
    if ((double) angle < (double) startAngle)
      angle += 360f;
    // At angle 300 with the same samples, next wraps to 0, and the radius is weighted 60/90 toward
    // sample 270 and 30/90 toward sample 0.
    radius = this.samples[previous].radius * (endAngle - angle) / span + this.samples[next].radius * (angle - startAngle) / span;
    moduleSize = radius * 1.02f / 3.87f;
    // Row height and column width are fixed fractions of the module size; BuildSweeps uses only
    // rowHeight.
    rowHeight = (float) Math.Sqrt(3.0) / 2f * moduleSize;
    columnWidth = 3f * moduleSize / 4f;
  }

  public SweepSegment[] BuildSweeps(float[] scales)
  {
    LinkedList<bool>[] bitLists = new LinkedList<bool>[scales.Length];
    LinkedList<GridPoint>[] pointLists = new LinkedList<GridPoint>[scales.Length];
    GridPoint[] previousPoints = new GridPoint[scales.Length];
    GridPoint[] firstPoints = new GridPoint[scales.Length];
    for (int index = 0; index < bitLists.Length; ++index)
    {
      bitLists[index] = new LinkedList<bool>();
      pointLists[index] = new LinkedList<GridPoint>();
      previousPoints[index] = GridPoint.Invalid;
      firstPoints[index] = GridPoint.Invalid;
    }
    // The step in degrees makes the vertex count per ring about equal to the first sample's
    // radius: radius 60 gives a 6-degree step and 60 vertices.
    float step = 360f / this.samples[0].radius;
    float angle = 0.0f;
    while ((double) angle < 360.0)
    {
      float radius;
      float moduleSize;
      float rowHeight;
      float columnWidth;
      this.Interpolate(angle, out radius, out moduleSize, out rowHeight, out columnWidth);
      float x = rowHeight * (float) Math.Cos((double) (angle * 3.14159274f / 180f));
      float y = -rowHeight * (float) Math.Sin((double) (angle * 3.14159274f / 180f));
      for (int index = 0; index < scales.Length; ++index)
      {
        FloatPoint point = this.center + new FloatPoint(x, y) * scales[index];
        // This holds only on the first pass, since angle starts at 0 and only grows; that vertex
        // is stored directly and kept to close the ring.
        if ((double) angle == 0.0)
        {
          firstPoints[index] = (GridPoint) point;
          pointLists[index].AddLast((GridPoint) point);
          bitLists[index].AddLast(this.analyzer.Overlaps((GridPoint) point));
        }
        else
          this.TraceLine(bitLists[index], previousPoints[index], (GridPoint) point, pointLists[index]);
        previousPoints[index] = (GridPoint) point;
        // On the last vertex the ring is closed by tracing back to its first vertex.
        if ((double) angle + (double) step >= 360.0)
          this.TraceLine(bitLists[index], (GridPoint) point, firstPoints[index], pointLists[index]);
      }
      angle += step;
    }
    SweepSegment[] segments = new SweepSegment[scales.Length];
    int segmentIndex = 0;
    while (segmentIndex < scales.Length)
    {
      segments[segmentIndex] = new SweepSegment((GridPoint) this.center, bitLists[segmentIndex], pointLists[segmentIndex]);
      ++segmentIndex;
    }
    return segments;
  }

  private void TraceLine(LinkedList<bool> bitList, GridPoint from, GridPoint to, LinkedList<GridPoint> pointList)
  {
    LineStepper stepper = new LineStepper(from, to);
    for (stepper.Advance(); !stepper.IsDone(); stepper.Advance())
    {
      pointList.AddLast(stepper.Current);
      bitList.AddLast(this.analyzer.Overlaps(stepper.Current));
    }
  }
}
