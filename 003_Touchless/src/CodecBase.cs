/*
 * Base for symbol codecs, holding settings that subclasses read while they work. GetSegments
 * stores the given bitmap in Layout before calling the subclass's CreateSegments, so that method
 * must take its image from Layout. ShiftInBuffer gives subclasses a sliding window over run-length
 * counts, and HasTimedOut a deadline check.
 */
using System;
using System.Text;
using System.ComponentModel;

internal abstract class CodecBase : Component, IDisposable
{
    public abstract ShapeKind GetVersionCode();

    private ErrorLevel level = ErrorLevel.Medium;
    public ErrorLevel Level {
        get {
            return level;
        }
        set {
            level = value;
        }
    }

    private DitheredBitmap layout;
    public DitheredBitmap Layout {
        get {
            return layout;
        }
        private set {
            layout = value;
        }
    }

    private int scale = 1;
    public int Scale {
        get {
            return scale;
        }
        set {
            scale = value;
        }
    }

    private int margin;
    public int Margin {
        get {
            return margin;
        }
        set {
            margin = value;
        }
    }

    private int limit = 100;
    public int Limit {
        get {
            return limit;
        }
        set {
            limit = value;
        }
    }

    private int attempts;
    public int Attempts {
        get {
            return attempts;
        }
        set {
            attempts = value;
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
    /// Code page 28591 is ISO-8859-1, the same default that Encoding starts with.
    /// </summary>
    protected System.Text.Encoding Latin1 {
        get {
            return System.Text.Encoding.GetEncoding(28591);
        }
    }

    /// <summary>
    /// Compared with DateTime.Now.Ticks, so it holds an absolute time in ticks; zero turns the
    /// timeout off.
    /// </summary>
    public long Deadline;

    private System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(28591);
    public System.Text.Encoding Encoding {
        get {
            return encoding;
        }
        set {
            encoding = value;
        }
    }

    protected abstract Annotation5[] CreateSegments();
    public virtual Annotation5[] GetSegments(DitheredBitmap bitmap)
    {
        Layout = bitmap;
        return CreateSegments();
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Advances position past the first two counts and slides the rest down by two, zeroing the
    /// freed tail; position 10 with counts 3, 5, 2, 4 becomes 18 with 2, 4, 0, 0.
    /// </summary>
    protected void ShiftInBuffer(ref int position, int[] counts)
    {
        int num = position;
        int num2 = counts[0];
        int num3 = counts[1];
        num += num2 + num3;

        for (int num4 = 2; num4 < counts.Length; num4++) {
            counts[num4 - 2] = counts[num4];
        }

        counts[counts.Length - 2] = 0;
        counts[counts.Length - 1] = 0;
        position = num;
    }

    protected bool HasTimedOut()
    {
        return Deadline != 0L && DateTime.Now.Ticks > Deadline;
    }

    public override string ToString()
    {
        return base.GetType().Name;
    }
}
