/// <summary>
/// One coefficient of a JPEG 2000 code-block while its bit planes are decoded.
/// Flags: 1 = significant, 2 = visited in the current bit plane, 4 = not yet refined, 128 = negative.
/// </summary>
internal struct SampleState {
  private int magnitude;
  private int planes;
  private int flags;
  public int Magnitude {
    get {
      return magnitude;
    }
    set {
      magnitude = value;
    }
  }
  public int Planes {
    get {
      return planes;
    }
    set {
      planes = value;
    }
  }
  public int Flags {
    get {
      return flags;
    }
    set {
      flags = value;
    }
  }
}
