/*
 * Holds one angle-distance bin of the Hough vote grid: its indices, a vote count, a summed weight
 * and the non-null entries that voted.
 */
using System;
using System.Collections.Generic;

class AccumulatorCell: IComparable{
    int angle;
    int distance;
    int count;
    int weight;
    LinkedList<object> entries;
    public AccumulatorCell(int angleIndex, int distanceIndex) { angle = angleIndex; distance = distanceIndex; count = weight = 0; entries = new LinkedList<object>(); }
    public int Add(int increment, object entry) {
        int newCount = count + 1;
        int newWeight = weight + increment;
        count = newCount;
        weight = newWeight;
        if (entry != null) { entries.AddLast(entry); }
        return count;
    }

    /// <summary>
    /// Reversed subtraction makes Array.Sort put heavier cells first; weights 7 and 3 give 3 - 7 =
    /// -4 for the cell weighing 7.
    /// </summary>
    public int CompareTo(object o) { return ((AccumulatorCell)o).weight - weight; }
    public int Count { get { return count; } }
    public int Angle { get { return angle; } }
    public int Distance { get { return distance; } }
    public LinkedList<object> Entries { get { return entries; } }
}
