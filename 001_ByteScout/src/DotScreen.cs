using System.Collections.Generic;

/// <summary>
/// Smooths the block threshold output by votes along each column: a cell takes the majority of
/// itself, the cell above and the two below.
/// </summary>
internal class DotScreen : BinaryBlockProcessor
{
    public DotScreen(IBitmapSource source, int threshold) : base(source, threshold)
    {
    }

    /// <summary>
    /// The votes work on the thresholded rows and so must follow the base pass.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        VerticalVote();
    }

    private void VerticalVote()
    {
        int width = source.Width;
        int height = source.Height;
        LinkedList<GridPoint> clears = new LinkedList<GridPoint>();
        LinkedList<GridPoint> sets = new LinkedList<GridPoint>();
        // The window is y - 1 through y + 2, one row above and two below, so y stops at height - 3.
        for (int y = 1; y < height - 2; y++)
        {
            BitRow above = rows[y - 1];
            BitRow current = rows[y];
            BitRow below = rows[y + 1];
            BitRow below2 = rows[y + 2];
            for (int x = 1; x < width - 1; x++)
            {
                int count = 0;
                if (above[x]) count++;
                if (current[x]) count++;
                if (below[x]) count++;
                if (below2[x]) count++;
                // At least 2 of 4 counts as majority, so a 2-2 tie sets the cell.
                bool majority = count > 1;
                if (current[x])
                {
                    if (!majority)
                        clears.AddLast(new GridPoint(x, y));
                }
                else if (majority)
                {
                    sets.AddLast(new GridPoint(x, y));
                }
            }
        }
        // Both lists are applied after the scan, so every vote sees the unchanged cells.
        foreach (GridPoint point in sets)
        {
            rows[point.Y][point.X] = true;
        }
        foreach (GridPoint point in clears)
        {
            rows[point.Y][point.X] = false;
        }
    }
}
