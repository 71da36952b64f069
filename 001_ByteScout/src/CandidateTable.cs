/// <summary>
/// Accumulates votes per key. Each key holds one candidate list per position: AddEntries counts the
/// values seen at each position, and GetFirstValues returns the value with the most votes at each
/// position, so repeated readings of the same item merge position by position.
/// </summary>
internal class CandidateTable
{
    private System.Collections.Generic.Dictionary<int, CandidateList[]> entries = new System.Collections.Generic.Dictionary<int, CandidateList[]>();

    public void Clear()
    {
        this.entries.Clear();
    }

    public void AddEntries(int key, int[] values)
    {
        if (!this.entries.ContainsKey(key))
        {
            // The first call for a key fixes its number of positions. Later arrays that are longer
            // are cut at that length by the break below, and shorter ones only touch their own
            // positions.
            this.entries[key] = new CandidateList[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                this.entries[key][i] = new CandidateList();
            }
        }
        CandidateList[] lists = this.entries[key];
        for (int i = 0; i < values.Length; i++)
        {
            // A value of -1 marks a position with no reading and casts no vote.
            if (values[i] != -1)
            {
                if (i >= lists.Length)
                {
                    break;
                }
                lists[i].AddOrIncrement(values[i]);
            }
        }
    }

    public int[] GetFirstValues(int key)
    {
        if (this.entries.ContainsKey(key))
        {
            CandidateList[] lists = this.entries[key];
            int[] result = new int[lists.Length];
            for (int i = 0; i < lists.Length; i++)
            {
                // Sorting puts the highest weight first, so index 0 holds the winner, and ties
                // keep no guaranteed order. An empty list yields -1 and an unknown key yields
                // null.
                lists[i].SortByWeight();
                result[i] = ((lists[i].Candidates.Count > 0) ? ((ScoredCandidate2)lists[i].Candidates[0]).Token : -1);
            }
            return result;
        }
        return null;
    }

    public int[] GetKeys()
    {
        int[] keys = new int[this.entries.Count];
        this.entries.Keys.CopyTo(keys, 0);
        return keys;
    }
}
