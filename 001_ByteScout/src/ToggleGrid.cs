/*
 * Keeps a history of boolean input vectors, one per layer with layer 0 newest, and makes each
 * output bit the XOR of history bits picked by a tap table. Evaluate shifts and fills a matrix
 * from CloneBoolMatrix rather than history, Probe then commits the same shift, and Toggle replaces
 * only layer 0.
 */
using System;

class ToggleGrid : ICloneable
{

    /// <summary>
    /// Indexed [layer][output row][input column]; only layer 0 is measured, so all layers are
    /// expected to share its shape.
    /// </summary>
    private readonly bool[][][] taps;

    public readonly int RowCount;
    public readonly int ColumnCount;
    public readonly int LayerCount;

    private bool[][] history;

    public ToggleGrid(bool[][][] layers)
    {
        taps = layers;
        LayerCount = taps.Length;

        if (LayerCount == 0)
        {
            throw new Exception(ResourceStrings.DecodeString("geird$hvb\"muw(jmb#lwh", 59190));
        }

        RowCount = taps[0].Length;
        ColumnCount = taps[0][0].Length;

        if (ColumnCount == 0)
        {
            throw new Exception(ResourceStrings.DecodeString("nbag%lwb'mux", 59261));
        }
        
        if (RowCount == 0)
        {
            throw new Exception(ResourceStrings.DecodeString("qsag\"uwu&mvj&rgg def{", 61614));
        }

        history = new bool[LayerCount][];
        for (int i = 0; i < LayerCount; i++)
        {
            history[i] = new bool[ColumnCount];
            for (int j = 0; j < ColumnCount; j++)
            {
                history[i][j] = false;
            }
        }
    }

    public object Clone()
    {
        // The clone shares taps and takes its history from CloneBoolMatrix, replacing the one the
        // constructor built.
        return new ToggleGrid(taps) { history = ArrayUtils.CloneBoolMatrix(history) };
    }

    public bool[] Evaluate(bool[] input)
    {
        Validate(input);
        bool[][] shifted = ArrayUtils.CloneBoolMatrix(history);
        ShiftRows(shifted);
        SetFirstRow(shifted, input);
        return Combine(shifted);
    }

    public void Toggle(bool[] input)
    {
        Validate(input);
        SetFirstRow(history, input);
    }

    public bool[] Probe(bool[] input)
    {
        bool[] state = Evaluate(input);
        ShiftRows(history);
        SetFirstRow(history, input);
        return state;
    }

    private void Validate(bool[] input)
    {
        if (input.Length != ColumnCount)
        {
            throw new Exception(ResourceStrings.DecodeString("vg`f%juf uBgsabtc%jfoh", 58719));
        }
    }

    private static void ShiftRows(bool[][] rows)
    {
        // Runs from the last layer down so each is copied before being overwritten; the oldest
        // layer is lost and layer 0 waits for SetFirstRow.
        for (int i = rows.Length - 1; i > 0; i--)
        {
            for (int j = 0; j < rows[0].Length; j++)
            {
                rows[i][j] = rows[i - 1][j];
            }
        }
    }

    private static void SetFirstRow(bool[][] rows, bool[] input)
    {
        for (int i = 0; i < rows[0].Length; i++)
        {
            rows[0][i] = input[i];
        }
    }

    /// <summary>
    /// Output bit j XORs rows[i][k] over every layer i and column k whose tap is set, e.g. taps
    /// true,true on one layer with input 1,1 gives 0.
    /// </summary>
    private bool[] Combine(bool[][] rows)
    {
        bool[] state = new bool[RowCount];
        for (int i = 0; i < LayerCount; i++)
        {
            for (int j = 0; j < RowCount; j++)
            {
                for (int k = 0; k < ColumnCount; k++)
                {
                    if (taps[i][j][k])
                    {
                        state[j] = state[j] ^ rows[i][k];
                    }
                }
            }
        }
        return state;
    }
}
