/// <summary>
/// A component of a JPEG 2000 tile: Marks holds its samples (row by row over Lead..Trail, Pivot..Offset),
/// Indices is the work row of the inverse wavelet transform. From SIZ: Cycle/Ratio the sub-sampling,
/// Phase the precision in bits, IsActive the samples are signed. From COD/COC: Bias the coding style,
/// Weight the decomposition levels, Depth/Span the code-block width/height exponents, Margin the
/// code-block style, Tally the wavelet (0 = 9-7 irreversible, 1 = 5-3 reversible), Taps the resolution
/// levels. From QCD/QCC: Anchor the quantization style (Sqcd), Samples the step sizes.
/// </summary>
internal class ChannelState : System.ICloneable {
  private int[] marks;
  private int[] indices;
  private int cycle;
  private int ratio;
  private bool isSigned;
  private int precision;
  private int x0;
  private int x1;
  private int y0;
  private int y1;
  private int codingStyle;
  private int levels;
  private int blockWidth;
  private int blockHeight;
  private int blockStyle;
  private int transform;
  private ChannelTap[] resolutions;
  private int quantization;
  private int[] stepSizes;
  public int[] Marks {
    get {
      return marks;
    }
    set {
      marks = value;
    }
  }
  public int[] Indices {
    get {
      return indices;
    }
    set {
      indices = value;
    }
  }
  public int Cycle {
    get {
      return cycle;
    }
    set {
      cycle = value;
    }
  }
  public int Ratio {
    get {
      return ratio;
    }
    set {
      ratio = value;
    }
  }
  public bool IsActive {
    get {
      return isSigned;
    }
    set {
      isSigned = value;
    }
  }
  public int Phase {
    get {
      return precision;
    }
    set {
      precision = value;
    }
  }
  public int Lead {
    get {
      return x0;
    }
    set {
      x0 = value;
    }
  }
  public int Trail {
    get {
      return x1;
    }
    set {
      x1 = value;
    }
  }
  public int Pivot {
    get {
      return y0;
    }
    set {
      y0 = value;
    }
  }
  public int Offset {
    get {
      return y1;
    }
    set {
      y1 = value;
    }
  }
  public int Bias {
    get {
      return codingStyle;
    }
    set {
      codingStyle = value;
    }
  }
  public int Weight {
    get {
      return levels;
    }
    set {
      levels = value;
    }
  }
  public int Depth {
    get {
      return blockWidth;
    }
    set {
      blockWidth = value;
    }
  }
  public int Span {
    get {
      return blockHeight;
    }
    set {
      blockHeight = value;
    }
  }
  public int Margin {
    get {
      return blockStyle;
    }
    set {
      blockStyle = value;
    }
  }
  public int Tally {
    get {
      return transform;
    }
    set {
      transform = value;
    }
  }
  public ChannelTap[] Taps {
    get {
      return resolutions;
    }
    set {
      resolutions = value;
    }
  }
  public int Anchor {
    get {
      return quantization;
    }
    set {
      quantization = value;
    }
  }
  public int[] Samples {
    get {
      return stepSizes;
    }
    set {
      stepSizes = value;
    }
  }
  public object Clone() {
    return new ChannelState() {
      marks = marks,
      indices = indices,
      cycle = cycle,
      ratio = ratio,
      isSigned = isSigned,
      precision = precision,
      x0 = x0,
      x1 = x1,
      y0 = y0,
      y1 = y1,
      codingStyle = codingStyle,
      levels = levels,
      blockWidth = blockWidth,
      blockHeight = blockHeight,
      blockStyle = blockStyle,
      transform = transform,
      resolutions = resolutions,
      quantization = quantization,
      stepSizes = stepSizes
    };
  }
}
