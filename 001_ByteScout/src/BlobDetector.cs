using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Finds the connected groups of set cells in a grid. Cells join a group when they are at most
/// linkDistance cells apart across and down (1 joins the eight neighbours). A group is kept when
/// its box is at least minSize on its longer side and at most maxSize on both sides, its
/// width-to-height ratio is at least minRatio and, when maxRatio is above zero, at most maxRatio,
/// and it keeps no more than maxPoints cells. With borderOnly set a group keeps only its cells
/// that touch a clear cell on one of their four sides.
/// </summary>
internal class BlobDetector
{
    private readonly int linkDistance;
    private readonly int minSize;
    private readonly int maxSize;
    private readonly int maxPoints;
    private readonly float minRatio;
    private readonly float maxRatio;
    private readonly bool borderOnly;

    public BlobDetector(int linkDistance, int minSize, int maxSize, int maxPoints, float minRatio, float maxRatio, bool borderOnly)
    {
        this.linkDistance = linkDistance;
        this.minSize = minSize;
        this.maxSize = maxSize;
        this.maxPoints = maxPoints;
        this.minRatio = minRatio;
        this.maxRatio = maxRatio;
        this.borderOnly = borderOnly;
    }

    /// <summary>
    /// The groups that pass the limits, as BlobRegion items, from the top row down.
    /// </summary>
    public ArrayList DetectBlobs(BitGrid grid)
    {
        int width = grid.Width;
        int height = grid.Height;
        bool[][] cells = new bool[height][];
        for (int y = 0; y < height; y++)
        {
            BitRow row = grid.GetColumn(y);
            cells[y] = new bool[width];
            for (int x = 0; x < width; x++)
            {
                cells[y][x] = row[x];
            }
        }
        bool[][] seen = new bool[height][];
        for (int y = 0; y < height; y++)
        {
            seen[y] = new bool[width];
        }
        ArrayList regions = new ArrayList();
        Queue<GridPoint> queue = new Queue<GridPoint>();
        List<GridPoint> group = new List<GridPoint>();
        int reach = Math.Max(1, linkDistance);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (!cells[y][x] || seen[y][x])
                    continue;
                group.Clear();
                seen[y][x] = true;
                queue.Enqueue(new GridPoint(x, y));
                int left = x, right = x, top = y, bottom = y;
                while (queue.Count > 0)
                {
                    GridPoint cell = queue.Dequeue();
                    group.Add(cell);
                    left = Math.Min(left, cell.X);
                    right = Math.Max(right, cell.X);
                    top = Math.Min(top, cell.Y);
                    bottom = Math.Max(bottom, cell.Y);
                    for (int dy = -reach; dy <= reach; dy++)
                    {
                        int ny = cell.Y + dy;
                        if (ny < 0 || ny >= height)
                            continue;
                        for (int dx = -reach; dx <= reach; dx++)
                        {
                            int nx = cell.X + dx;
                            if (nx < 0 || nx >= width || seen[ny][nx] || !cells[ny][nx])
                                continue;
                            seen[ny][nx] = true;
                            queue.Enqueue(new GridPoint(nx, ny));
                        }
                    }
                }
                int boxWidth = right - left + 1;
                int boxHeight = bottom - top + 1;
                if (Math.Max(boxWidth, boxHeight) < minSize || boxWidth > maxSize || boxHeight > maxSize)
                    continue;
                float ratio = (float)boxWidth / boxHeight;
                if (ratio < minRatio || (maxRatio > 0f && ratio > maxRatio))
                    continue;
                List<GridPoint> kept = new List<GridPoint>();
                foreach (GridPoint cell in group)
                {
                    if (!borderOnly || IsBorder(cells, cell.X, cell.Y))
                        kept.Add(cell);
                }
                if (kept.Count > maxPoints)
                    continue;
                regions.Add(new BlobRegion(kept, new Rectangle(left, top, boxWidth, boxHeight)));
            }
        }
        return regions;
    }

    private static bool IsBorder(bool[][] cells, int x, int y)
    {
        return !IsSet(cells, x - 1, y) || !IsSet(cells, x + 1, y) || !IsSet(cells, x, y - 1) || !IsSet(cells, x, y + 1);
    }

    private static bool IsSet(bool[][] cells, int x, int y)
    {
        return y >= 0 && y < cells.Length && x >= 0 && x < cells[y].Length && cells[y][x];
    }
}
