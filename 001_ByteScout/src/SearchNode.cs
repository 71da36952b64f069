/// <summary>
/// Counts alternating pixel runs fed one at a time to TryExtend, keeping up to capacity run lengths
/// and their starts in positions, where positions[k] is where run k starts. A run no longer than
/// minRun counts as noise and is merged into the run before it. When a run ends while the window is
/// already full, TryExtend returns true and stores that boundary index in Anchor. Collapse then
/// drops the first two runs and shifts the rest down.
/// </summary>
internal class SearchNode
{
	private int minRun;
    public Candidate2 Parent;
    private int capacity;
    private int count;
    private int currentRun;
    public int Anchor;
    public bool polarity;
    public int[] runLengths;
    public int[] positions;
    public int Cost;
    public SearchNode(int minRun, int capacity, int start, bool startColor)
    {
        this.minRun = minRun;
        this.capacity = capacity;
        this.runLengths = new int[capacity];
        this.positions = new int[capacity + 1];
        this.polarity = !startColor;
        Cost = 1000;
        currentRun = 0;
        this.Anchor = start;
        this.count = 0;
        positions[0] = start;
        Parent = null;
    }
    public bool TryExtend(int index, bool value)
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
            positions[0] = index;
        }
        else if (currentRun > minRun)
        {
            if (count < capacity)
            {
                runLengths[count++] = currentRun;
                positions[count] = index;
                currentRun = 1;
            }
            else
            {
                Anchor = index;
                return true;
            }
        }
        else if (count > 0)
        {
            // Example with minRun 1: a stored run of 3, then a 1-pixel run ends; the new length is
            // 3 + 1 + 1 = 5, covering the earlier run, the noise pixel and the pixel now being
            // read.
            currentRun = runLengths[count - 1] + currentRun + 1;
            count--;
        }
        else
        {
            // A too-short first run is abandoned; the next boundary restarts the window there with
            // count 0.
            count = -1;
        }
        polarity = !polarity;
        return false;
    }
    public bool IsComplete()
    {
        return currentRun > minRun && count == capacity;
    }
    public void Collapse()
    {
        // Cost keeps the second run before it is discarded; IsExact compares it against the size
        // of the matched pattern.
        Cost = runLengths[1];
        for (int i = 0; i < capacity - 2; i++)
        {
            runLengths[i] = runLengths[i + 2];
            positions[i] = positions[i + 2];
        }
        runLengths[capacity - 2] = currentRun;
        positions[capacity - 2] = positions[capacity];
        positions[capacity - 1] = Anchor;
        count = capacity - 1;
        currentRun = 1;
        polarity = !polarity;
    }
}
