/// <summary>
/// Follows the same run-counting rules as SearchNode, but along a path of GridPoint positions. It
/// stores each run's starting point in nodes and merges runs no longer than minRun into the
/// previous run. TryExtend signals a full window by returning true and remembering the boundary
/// point; MergeTail then drops the first two runs, so the next window continues from there.
/// </summary>
internal class SegmentTracker
{
	private int minRun;
    public int capacity;
    private int count;
    private int currentRun;
    private GridPoint lastPoint;
    public bool polarity;
    public int[] runLengths;
    public GridPoint[] nodes;
	public float Score;
    public SegmentTracker(int minRun, int capacity, GridPoint start, bool startColor)
    {
        this.minRun = minRun;
        this.capacity = capacity;
        this.runLengths = new int[capacity];
        this.nodes = new GridPoint[capacity + 1];
        polarity = !startColor;
        currentRun = 0;
        lastPoint = start;
        count = 0;
        nodes[0] = start;
    }
    public bool TryExtend(GridPoint point, bool value)
    {
        if (value ^ polarity)
        {
            currentRun++;
            return false;
        }
        if (count == -1)
        {
            count = 0;
            currentRun = 1;
            nodes[0] = point;
        }
        else if (currentRun > minRun)
        {
            if (count < capacity)
            {
                runLengths[count++] = currentRun;
                nodes[count] = point;
                currentRun = 1;
            }
            else
            {
                lastPoint = point;
                return true;
            }
        }
        else if (count > 0)
        {
            currentRun = runLengths[count - 1] + currentRun + 1;
            count--;
        }
        else
        {
            count = -1;
        }
        polarity = !polarity;
        return false;
    }
    public bool TryPush(GridPoint point)
    {
        // When exactly one run is missing, the run still being counted is stored as the last one,
        // ending at point. currentRun is not reset, so the return value checks that this final run
        // is longer than minRun.
        if (count == capacity - 1)
        {
            runLengths[count++] = currentRun;
            nodes[count] = point;
        }
        return currentRun > minRun && count == capacity;
    }
    public void MergeTail()
    {
        for (int i = 0; i < capacity - 2; i++)
        {
            runLengths[i] = runLengths[i + 2];
            nodes[i] = nodes[i + 2];
        }
        runLengths[capacity - 2] = currentRun;
        nodes[capacity - 2] = nodes[capacity];
        nodes[capacity - 1] = lastPoint;
        count = capacity - 1;
        currentRun = 1;
        polarity = !polarity;
    }
}
