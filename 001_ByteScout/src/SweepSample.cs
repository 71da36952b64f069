/// <summary>
/// Sample position, angle and padding; RadialSweep's constructor sets radius as distance plus
/// padding.
/// </summary>
internal class SweepSample
{
  public GridPoint position;
  public float angle;
  public int padding;
  public float radius;

  public SweepSample(GridPoint position, float angle, int padding)
  {
    this.position = position;
    this.angle = angle;
    this.padding = padding;
  }
}
