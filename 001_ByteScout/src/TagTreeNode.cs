/// <summary>
/// A node of a JPEG 2000 tag tree (T.800 B.10.2): Count is the value known so far, Enabled is set once
/// the node's value is final.
/// </summary>
internal struct TagTreeNode {
  private bool enabled;
  private int count;
  public bool Enabled {
    get {
      return enabled;
    }
    set {
      enabled = value;
    }
  }
  public int Count {
    get {
      return count;
    }
    set {
      count = value;
    }
  }
}
