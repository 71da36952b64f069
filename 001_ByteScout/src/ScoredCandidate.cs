using System;

/// <summary>
/// A pair of candidate codes with a score
/// </summary>
class ScoredCandidate : IComparable, ICloneable
{
    public int[] Codewords;
    public int[] AltCodewords;
    public int Flag;
    public float Score;

    /// <summary>
    /// Constructs
    /// </summary>
    public ScoredCandidate(int[] pattern, int[] p2, int flag, float score)
    {
        Codewords = pattern;
        AltCodewords = p2;
        Flag = flag;
        Score = score;
    }

    /// <summary>Compares by score, in hundredths.</summary>
    public int CompareTo(Object o)
    {
        ScoredCandidate tie = (ScoredCandidate)o;
        return (int)((Score - tie.Score) * 100.0f);
    }

    /// <summary>
    /// Make a copy
    /// </summary>
    public Object Clone()
    {
        return new ScoredCandidate((int[])this.Codewords.Clone(), (int[])this.AltCodewords.Clone(), this.Flag, this.Score);
    }
}
