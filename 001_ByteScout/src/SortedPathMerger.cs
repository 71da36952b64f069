/*
 * Enumerates combinations of one position per sample list in increasing order of their summed
 * values, using a best-first search. The constructor turns each list into the steps between
 * consecutive values. Each call to Advance takes the cheapest pending state, moves one list
 * forward by its smallest unvisited step, and queues the new combination. GetIndices then reports
 * the current positions and their sum. States are keyed by their position string, so each
 * combination is queued once.
 */
using System;
using System.Collections;

class SortedPathMerger
{
  /// <summary>
  /// steps[i][k] is the increase from value k to value k+1 of list i; each list must hold at least
  /// one sample.
  /// </summary>
  private ArrayList[] steps;
  private int[] positions;
  private float total;
  private bool finished;
  /// <summary>
  /// Keyed by KeyOf(positions); a null value marks a state with no list left to advance.
  /// </summary>
  private Hashtable states = new Hashtable();

  public SortedPathMerger(ArrayList[] samples)
  {
    steps = new ArrayList[samples.Length];
    total = 0.0f;
    for (int index = 0; index < samples.Length; ++index)
    {
      steps[index] = new ArrayList(samples[index].Count);
      float num1 = ((SortedPathMerger.SortedSample) samples[index][0]).Value;
      total += num1;
      for (int index1 = 0; index1 < samples[index].Count - 1; ++index1)
      {
        float num2;
        steps[index].Add((num2 = ((SortedPathMerger.SortedSample)samples[index][index1 + 1]).Value) - num1);
        num1 = num2;
      }
    }
    positions = new int[samples.Length];
    string index2 = this.KeyOf(positions);
    int index3 = this.PickNextSegment(positions, null);
    states.Add(index2, new SortedPathMerger.SearchState(total, index3, total + (float)steps[index3][0], steps.Length));
    finished = false;
  }

  /// <summary>
  /// Returns the live positions array, which the next Advance overwrites.
  /// </summary>
  public int[] GetIndices(out float cost)
  {
    cost = total;
    return positions;
  }

  /// <summary>
  /// Example: lists [1,3,10] and [2,2.5] start at 00 with sum 3; Advance then yields 01 (3.5), 10
  /// (5), then 11 (5.5). The order is ascending when every step is non-negative.
  /// </summary>
  public void Advance()
  {
    SortedPathMerger.SearchState best = null;
    string key = null;
    IDictionaryEnumerator enumerator = states.GetEnumerator();
    while (enumerator.MoveNext())
    {
      SortedPathMerger.SearchState state = (SortedPathMerger.SearchState) enumerator.Value;
      if (state != null && (best == null || state.cost < best.cost))
      {
        best = state;
        key = (string) enumerator.Key;
      }
    }
    if (best == null)
    {
      finished = true;
    }
    else
    {
      total = best.cost;
      this.ParseKey(key, positions);
      int index1 = best.nextIndex;
      best.visited[best.nextIndex] = true;
      int index2 = best.nextIndex = this.PickNextSegment(positions, best.visited);
      if (index2 == -1)
        states[key] = null;
      else
        best.cost = best.baseCost + (float) steps[index2][positions[index2]];
      ++positions[index1];
      string index3 = this.KeyOf(positions);
      if (states.ContainsKey(index3))
        return;
      int index4 = this.PickNextSegment(positions, null);
      if (index4 == -1)
        return;
      states.Add(index3, new SortedPathMerger.SearchState(total, index4, total + (float)steps[index4][0], steps.Length));
    }
  }

  protected string KeyOf(int[] indices)
  {
    // Concatenates each position's digits; ParseKey reads one character back per list, so keys
    // round-trip only while every position is below 10.
    string str = "";
    for (int index = 0; index < indices.Length; ++index)
      str += indices[index].ToString();
    return str;
  }

  protected void ParseKey(string key, int[] indices)
  {
    char[] chars = key.ToCharArray();
    for (int index = 0; index < chars.Length; ++index)
      indices[index] = chars[index] - 48;
  }

  protected int PickNextSegment(int[] indices, bool[] excluded)
  {
    // Returns the list whose next step is smallest, skipping exhausted and excluded lists; ties
    // keep the lower index, and -1 means none is left.
    float num1 = 1E+10f;
    int num2 = -1;
    for (int index = 0; index < indices.Length; ++index)
    {
      int num3 = indices[index];
      int count = steps[index].Count;
      if (num3 < count && (excluded == null || !excluded[index]) && (float) steps[index][indices[index]] < num1)
      {
        num1 = (float) steps[index][indices[index]];
        num2 = index;
      }
    }
    return num2;
  }

  public bool IsFinished()
  {
    return this.finished;
  }

  internal class SortedSample : IComparable
  {
    public int Id;
    public float Value;

    public SortedSample(int id, float value)
    {
      this.Value = value;
      this.Id = id;
    }

    public int CompareTo(object o)
    {
      // The difference is scaled by 100 and truncated, so values closer than 0.01 compare equal:
      // 1.004 against 1.0 gives 0.
      return (int) ((this.Value - ((SortedPathMerger.SortedSample) o).Value) * 100f);
    }
  }

  private class SearchState
  {
    /// <summary>
    /// baseCost is the sum at this state's positions; cost adds the step of nextIndex, the cheapest
    /// list not yet marked in visited.
    /// </summary>
    public float baseCost;
    public float cost;
    public int nextIndex;
    public bool[] visited;

    public SearchState(float baseCost, int nextIndex, float cost, int count)
    {
      this.baseCost = baseCost;
      this.visited = new bool[count];
      this.nextIndex = nextIndex;
      this.cost = cost;
    }
  }
}
