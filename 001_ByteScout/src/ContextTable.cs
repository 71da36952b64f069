/// <summary>
/// The contexts of an MQ arithmetic decoder: for each context, its probability state index and its
/// more probable symbol.
/// </summary>
internal class ContextTable {
  private int[] states;
  private int[] mps;
  public ContextTable(int count) {
    states = new int[count];
    mps = new int[count];
  }
  public void SetState(int index, int state, int symbol) {
    states[index] = state;
    mps[index] = symbol;
  }
  public int Count {
    get {
      return states.Length;
    }
  }
  public int GetState(int index) {
    return states[index];
  }
  public int GetMps(int index) {
    return mps[index];
  }
}
