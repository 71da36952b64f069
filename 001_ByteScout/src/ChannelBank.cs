/// <summary>
/// A tile of a JPEG 2000 codestream: its components (Channels), its coding parameters and the state of
/// the packet progression. Step1 progression order, Step2 layers, Step3 multiple component transform,
/// Step4..Step7 tile bounds x0, x1, y0, y1, Step8 largest decomposition level count, Step9/Step10/Step12
/// the component, resolution level and layer of the next packet.
/// </summary>
internal class ChannelBank {
  private int progression;
  private int layers;
  private int transform;
  private int x0;
  private int x1;
  private int y0;
  private int y1;
  private int maxLevels;
  private int component;
  private int resolution;
  private int layer;
  private ChannelState[] channels;
  public ChannelBank(int count) {
    channels = new ChannelState[count];
    for (int index = 0; index < count; index++) {
      channels[index] = new ChannelState();
    }
  }
  public ChannelState[] Channels {
    get {
      return channels;
    }
  }
  public int Step1 {
    get {
      return progression;
    }
    set {
      progression = value;
    }
  }
  public int Step2 {
    get {
      return layers;
    }
    set {
      layers = value;
    }
  }
  public int Step3 {
    get {
      return transform;
    }
    set {
      transform = value;
    }
  }
  public int Step4 {
    get {
      return x0;
    }
    set {
      x0 = value;
    }
  }
  public int Step5 {
    get {
      return x1;
    }
    set {
      x1 = value;
    }
  }
  public int Step6 {
    get {
      return y0;
    }
    set {
      y0 = value;
    }
  }
  public int Step7 {
    get {
      return y1;
    }
    set {
      y1 = value;
    }
  }
  public int Step8 {
    get {
      return maxLevels;
    }
    set {
      maxLevels = value;
    }
  }
  public int Step9 {
    get {
      return component;
    }
    set {
      component = value;
    }
  }
  public int Step10 {
    get {
      return resolution;
    }
    set {
      resolution = value;
    }
  }
  public int Step12 {
    get {
      return layer;
    }
    set {
      layer = value;
    }
  }
}
