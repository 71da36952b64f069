/*
 * Holds an array of floats that are never negative, plus an offset, and compares instances by
 * content. The array is copied on construction and again on every read, so only the offset can
 * change after creation.
 */
using System;

class OffsetValues
{
    private float[] values;
    private float offset;

    public OffsetValues()
    {
        values = new float[0];
        offset = 0f;
    }

    public OffsetValues(float[] values, float offset)
    {
        // A null array throws at once, before any copy is made.
        if (values == null) throw new ArgumentNullException();
        this.values = new float[values.Length];
        // Negative inputs are clamped to zero, so {-1.5, 2} becomes {0, 2}; NaN also fails the >=
        // 0 test and becomes 0.
        for (int i = 0; i < values.Length; i++) this.values[i] = (values[i] >= 0) ? values[i] : 0;
        this.offset = offset;
    }

    public OffsetValues(float[] values)
        : this(values, 0f)
    {
    }

    public float Offset
    {
        set { offset = value; }
        get { return offset; }
    }

    public float[] GetValues() { return (float[])values.Clone(); }
    public override bool Equals(object obj)
    {
        OffsetValues other = obj as OffsetValues;
        if (other == null) return false;
        // Two instances are equal only if they have the same offset, the same length and the same
        // values in order. A NaN offset never matches, because NaN != NaN.
        if (offset != other.offset) return false;
        if (values.Length != other.values.Length) return false;
        for (int i = 0; i < values.Length; i++) if (values[i] != other.values[i]) return false;
        return true;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
