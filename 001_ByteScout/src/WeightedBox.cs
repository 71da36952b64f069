/*
 * Pairs a copied box with a float weight so arrays of them sort by weight.
 */
using System;

class WeightedBox : BoundingBox2, IComparable
{
    private float mDistance;

    public WeightedBox(BoundingBox2 aOrigin, float aDistance)
        : base(aOrigin)
    {
        mDistance = aDistance;
    }

    public int CompareTo(object o)
    {
        WeightedBox Grid = (WeightedBox)o;
        // Sorts descending; differences under 0.1 truncate to 0 and compare equal.
        return (int)((Grid.mDistance - this.mDistance) * 10);
    }

    public float Weight
    {
        get { return mDistance; }
    }
}
