/*
 * Orders LineCandidate objects by ascending Length for non-generic sorting; objects of any other
 * type fail the cast.
 */
using System.Collections.Generic;

class LengthComparer: System.Collections.IComparer{
    public int Compare(object first, object second) {
        LineCandidate left = (LineCandidate)first;
        LineCandidate right = (LineCandidate)second;
        if (left.Length > right.Length) { return 1; }
        if (left.Length != right.Length)  { return -1; }
        return 0;
    }
}
