using System;
using System.Collections;

/// <summary>
/// Steps through every combination of one value from each list.
/// </summary>
class CartesianProductEnumerator
{
    ArrayList[] lists;
    int[] indices;
    int[] current;
    bool finished;

    /// <summary>
    /// Constructs
    /// </summary>
    public CartesianProductEnumerator(ArrayList[] lists)
    {
        this.lists = lists;
        indices = new int[lists.Length];
        current = new int[lists.Length];
        for (int ii = 0; ii < lists.Length; ++ii)
        {
            indices[ii] = 0;
        }
        finished = false;
    }

    /// <summary>
    /// The values of the current combination.
    /// </summary>
    public int[] GetCurrentValues()
    {
        for (int ii = 0; ii < lists.Length; ++ii)
        {
            current[ii] = (int)lists[ii][indices[ii]];
        }
        return current;
    }

    /// <summary>
    /// Moves to the next combination.
    /// </summary>
    public void Advance()
    {
        bool advanced = false;
        int ii = lists.Length - 1;
        while (ii >= 0 && !advanced)
        {
            indices[ii]++;
            if (indices[ii] >= lists[ii].Count)
            {
                indices[ii--] = 0;
            }
            else
            {
                advanced = true;
            }
        }
        finished = !advanced;
    }

    /// <summary>
    /// True once all combinations have been visited.
    /// </summary>
    public bool IsFinished()
    {
        return finished;
    }
}
