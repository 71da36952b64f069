/*
 * Keeps weighted votes for tokens. CandidateList adds a ScoredCandidate2 with weight 1 for an
 * unseen token or increments the existing one's weight, and SortByWeight relies on CompareTo to
 * put the heaviest entry first.
 */
using System.Collections;

internal class ScoredCandidate2 : System.IComparable
{
    public int Token;
    public int Weight;

    public ScoredCandidate2(int val)
    {
        Token = val;
        Weight = 1;
    }

    public int CompareTo(object o)
    {
        // Subtracting this weight from the other's gives descending order; for example, weights 3
        // and 5 sort as 5, 3.
        return ((ScoredCandidate2) o).Weight - this.Weight;
    }
}

internal class CandidateList
{
    public ArrayList Candidates = new ArrayList();

    public void AddOrIncrement(int value)
    {
        foreach (ScoredCandidate2 candidate in Candidates)
        {
            if (candidate.Token == value)
            {
                candidate.Weight += 1;
                return;
            }
        }
        Candidates.Add(new ScoredCandidate2(value));
    }

    public void SortByWeight()
    {
        Candidates.Sort();
    }
}
