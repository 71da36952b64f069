/*
 * Per key, collects votes for each position of an int sequence and reports the most frequent value
 * at every position.
 */
using System;
using System.Collections.Generic;

internal class TallyMap {
  Dictionary<int, TallyList[]> data = new Dictionary<int, TallyList[]>();

  public void Clear() {
    data.Clear();
  }

  /// <summary>
  /// The first call for a key fixes its length. Later positions beyond it are ignored, and -1
  /// entries are not counted.
  /// </summary>
  public void Record(int key, int[] values) {
    if (!data.ContainsKey(key)) {
      TallyList[] lists = data[key] = new TallyList[values.Length];
      for (int i = 0; i < values.Length; i++) {
        lists[i] = new TallyList();
      }
    }

    TallyList[] pts = data[key];

    for (int i = 0; i < values.Length; i++) {
      if (values[i] != -1 && i < pts.Length) {
        pts[i].Record(values[i]);
      }
    }
  }

  /// <summary>
  /// Sorts each list in place and takes its top value. A position with no votes gives -1, and an
  /// unknown key gives null.
  /// </summary>
  public int[] Best(int key) {
    if (!data.ContainsKey(key))
      return null;

    TallyList[] lists = data[key];

    int[] path = new int[lists.Length];

    for (int i = 0; i < lists.Length; i++) {
      lists[i].SortTallies();
      path[i] = lists[i].Tallies.Count > 0 ? ((Tally)lists[i].Tallies[0]).Value : -1;
    }

    return path;
  }

  public int[] Keys() {
    int[] s = new int[data.Count];
    data.Keys.CopyTo(s, 0);
    return s;
  }
}
