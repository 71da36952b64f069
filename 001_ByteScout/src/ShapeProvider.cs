using System;
using System.Text;

/// <summary>
/// Base of the image readers and shape detectors: holds the settings the scanner hands every
/// reader, and a subclass supplies its results from BitMatrix in BuildShapes and its kind in
/// GetIterator.
/// </summary>
internal abstract class ShapeProvider : IIteratorSource
{
    public abstract Token GetIterator();

    private SubToken mode;
    /// <summary>
    /// Binarization mode a reader asks for when it builds a grid of its own.
    /// </summary>
    public SubToken Mode {
        get {
            return mode;
        }
        set {
            mode = value;
        }
    }

    private BitGrid bitMatrix;
    public BitGrid BitMatrix {
        get {
            return bitMatrix;
        }
        private set {
            bitMatrix = value;
        }
    }

    private int scanStep = 1;
    /// <summary>
    /// Rows are scanned every ScanStep lines.
    /// </summary>
    public int ScanStep {
        get {
            return scanStep;
        }
        set {
            scanStep = value;
        }
    }

    private int minSize;
    public int MinSize {
        get {
            return minSize;
        }
        set {
            minSize = value;
        }
    }

    private int maxSize = 100;
    public int MaxSize {
        get {
            return maxSize;
        }
        set {
            maxSize = value;
        }
    }

    private int maxResults;
    /// <summary>
    /// A value of zero or less means no limit on the number of results.
    /// </summary>
    public int MaxResults {
        get {
            return maxResults;
        }
        set {
            maxResults = value;
        }
    }

    private bool enabled;
    public bool Enabled {
        get {
            return enabled;
        }
        set {
            enabled = value;
        }
    }

    /// <summary>
    /// Code page 28591 is ISO-8859-1; a fresh Encoding is fetched on each access.
    /// </summary>
    protected Encoding Latin1Encoding {
        get {
            return Encoding.GetEncoding(28591);
        }
    }

    /// <summary>
    /// DateTime ticks after which the read is cancelled; zero means no timeout.
    /// </summary>
    public long TimeoutTicks;

    private Encoding textEncoding = Encoding.GetEncoding(28591);
    public Encoding TextEncoding {
        get {
            return textEncoding;
        }
        set {
            textEncoding = value;
        }
    }

    private int threadCount;
    public int ThreadCount {
        get {
            return threadCount;
        }
        set {
            threadCount = value;
        }
    }

    protected abstract DecodeResult[] BuildShapes();

    /// <summary>
    /// BitMatrix is set before BuildShapes runs, because that method reads the image from it.
    /// </summary>
    public virtual DecodeResult[] Prepare(BitGrid grid)
    {
        BitMatrix = grid;
        return BuildShapes();
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Drops the first two run counts, moves the rest left by two and zeroes the last two slots.
    /// Position advances past the dropped runs; for example, counts {3,4,5,6} at position 10 become
    /// {5,6,0,0} at position 17.
    /// </summary>
    protected void ShiftCounts(ref int position, int[] counts)
    {
        position += counts[0] + counts[1];
        for (int i = 2; i < counts.Length; i++) {
            counts[i - 2] = counts[i];
        }
        counts[counts.Length - 2] = 0;
        counts[counts.Length - 1] = 0;
    }

    protected bool IsCancelled()
    {
        return TimeoutTicks != 0L && DateTime.Now.Ticks > TimeoutTicks;
    }

    public override string ToString()
    {
        return GetType().Name;
    }
}
