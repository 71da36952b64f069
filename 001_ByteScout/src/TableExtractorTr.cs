/*
 * Specialises IntervalTree to text blocks, one tree keyed on their horizontal extent and one on
 * their vertical extent, each supplying its axis through a private selector.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Bytescout.TableDetectorPT;

/// <summary>
/// Keys each block on [Bounds.X, Bounds.X + Width].
/// </summary>
internal class ColumnIntervalTree : IntervalTree<TextBlock2, float>
{
    public ColumnIntervalTree(IEnumerable<TextBlock2> intervals)
        : base(intervals, new XAxisSelector())
    {
    }

    private ColumnIntervalTree(IIntervalSelector<TextBlock2, float> selector)
        : base(selector)
    {
    }

    /// <summary>
    /// Deserialization constructor passed to the base tree's serialization support.
    /// </summary>
    private ColumnIntervalTree(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    private class XAxisSelector : IIntervalSelector<TextBlock2, float>
    {
        public float GetStart(TextBlock2 interval)
        {
            return interval.Bounds.X;
        }

        public float GetEnd(TextBlock2 interval)
        {
            return interval.Bounds.X + interval.Bounds.Width;
        }
    }
}

/// <summary>
/// Keys each block on [Bounds.Y, Bounds.Y + Height], the vertical counterpart of
/// ColumnIntervalTree.
/// </summary>
internal class RowIntervalTree : IntervalTree<TextBlock2, float>
{
    public RowIntervalTree(IEnumerable<TextBlock2> intervals)
        : base(intervals, new YAxisSelector())
    {
    }

    private RowIntervalTree(IIntervalSelector<TextBlock2, float> selector)
        : base(selector)
    {
    }

    private RowIntervalTree(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    private class YAxisSelector : IIntervalSelector<TextBlock2, float>
    {
        public float GetStart(TextBlock2 interval)
        {
            return interval.Bounds.Y;
        }

        public float GetEnd(TextBlock2 interval)
        {
            return interval.Bounds.Y + interval.Bounds.Height;
        }
    }
}
