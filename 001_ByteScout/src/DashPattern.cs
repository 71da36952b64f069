/*
 * Holds a stroke dash pattern as an array of dash lengths plus a phase offset. The pattern is
 * compared by value: two patterns are equal when the phase and every dash length match.
 */
using System;

internal class DashPattern
{
    public float DashPhase { get { return phase; } set { phase = value; } }
    private readonly float[] dashes;
    private float phase;

    public DashPattern() { dashes = new float[0]; phase = 0f; }
    public DashPattern(float[] dashes)
        : this(dashes, 0f) { }
    /// <summary>
    /// Copies the caller's array, so later changes to that array do not reach the pattern. Negative
    /// lengths are clamped to zero, so {3, -1, 2} is stored as {3, 0, 2}. A null array throws.
    /// </summary>
    public DashPattern(float[] dashes, float phase)
    {
        if (dashes == null)
            throw new ArgumentNullException();

        this.dashes = new float[dashes.Length];
        for (int i = 0; i < this.dashes.Length; i++)
        {
            if (dashes[i] >= 0)
                this.dashes[i] = dashes[i];
            else
                this.dashes[i] = 0;
        }

        this.phase = phase;
    }

    /// <summary>
    /// Returns a copy, so callers cannot change the stored lengths.
    /// </summary>
    public float[] GetDashArray()
    {
        return (float[])dashes.Clone();
    }

    /// <summary>
    /// Returns false for null, for other types, for a different phase or length count, or for any
    /// differing element.
    /// </summary>
    public override bool Equals(object obj)
    {
        DashPattern input = obj as DashPattern;
        if (input != null)
        {
            DashPattern array;
            if (phase == (array = input).phase)
            {
                if (dashes.Length != array.dashes.Length)
                {
                    return false;
                }
                for (int i = 0; i < dashes.Length; i++)
                {
                    if (dashes[i] != array.dashes[i])
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        return false;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
