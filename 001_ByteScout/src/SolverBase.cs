using System;
using System.Collections;

/**
 * base class for the solvers of all symbologies;
 * derived classes implement Search.
 */
abstract class SolverBase
{
    public abstract int Search(int[] weights,int widthPixel,Bucket direction);
    private int possibleAll(int[] weights, int widthPixel, Bucket direction)
    {   
        for (int i = 0; i < weights.Length; i++)
        {
            int val = weights[i];
            if (val < 1)//every element has to be visible
            {
                return -1;//-1 means no valid entry
            }//end if
        }//end for
        return Search(weights, widthPixel, direction);
    }//end possibleAll

    public ArrayList FindSolutions(int[] dataWidth, int widthPixel, Bucket direction, bool centerLineSearch)
    {
        ArrayList resultStorage = new ArrayList();
        string resultString;
        int[] results;
        float[] realResults;
        bool support = TryEncodeSequence(dataWidth, widthPixel, out results, out realResults, out resultString);

        if (support == true)
        {//supported
            //check if the result has already been computed
            if (results_cache.ContainsKey(resultString))
            {
                return (ArrayList)results_cache[resultString];
            }

            int entry;
            int[] modules;

            bool use = TryCheckSequence(results, widthPixel, direction, out entry, out modules);
            int check;
            if (use == true && (check = possibleAll(modules, widthPixel, direction)) != -1)
            {
                //if result contains entry then add to return storage
                resultStorage.Add(new ScoredCandidate(modules, results, check, 0f));
            }//end if possible
            else if (centerLineSearch)
            {
                resultStorage = bestGuess(results, realResults, widthPixel, direction);
            }
        }//endif check for supported

        //store the result for the decoding cache
        results_cache[resultString] = resultStorage;
        return resultStorage;
    }//end FindSolutions

    private ArrayList bestGuess(int[] weights, float[] widths, int widthPixel, Bucket direction)
    {
        ArrayList result = new ArrayList();
        ArrayList[] upon = new ArrayList[weights.Length];
        for (int i = 0; i < weights.Length; i++)
        {
            upon[i] = new ArrayList(3);
            float resClose = widths[i];
            int par = (int)Math.Truncate(resClose);
            upon[i].Add(new SortedPathMerger.SortedSample(par, Math.Abs(resClose - par)));
            upon[i].Add(new SortedPathMerger.SortedSample(par + 1, Math.Abs(resClose - par - 1)));
            upon[i].Add(new SortedPathMerger.SortedSample(par - 1, Math.Abs(resClose - par + 1)));
            upon[i].Sort();
        }//end for i
        //the last element is fixed to 2
        if (direction == Bucket.Encode)
        {
            upon[weights.Length - 1] = new System.Collections.ArrayList();
            upon[weights.Length - 1].Add(new SortedPathMerger.SortedSample(2, 0f));
        }
        float res = 0;
        int[] work = new int[upon.Length];
        SortedPathMerger preProcessor = new SortedPathMerger(upon);
        int loops = 0;
        int maxLoops = weights.Length * 10;
        float maxDistance = weights.Length * ReaderBase.MinRatio;
        while ((!(preProcessor.IsFinished())))
        {
            if (loops++ >= maxLoops)
                break;
            if (!(res < maxDistance))
                break;
            int[] next = preProcessor.GetIndices(out res);
            for (int i = 0; i < next.Length; i++)
            {
                work[i] = ((SortedPathMerger.SortedSample)upon[i][next[i]]).Id;
            }//end for i

            int entry;
            int[] modules;
            //test for possible result
            if (TryCheckSequence(work, widthPixel, direction, out entry, out modules))
            {
                //result was found
                if ((entry = possibleAll(modules, widthPixel, direction)) != -1)
                {
                    result.Add(new ScoredCandidate(modules, (int[])work.Clone(), entry, res));
                }//end if possible
            }//end if checking modules
            preProcessor.Advance();
        }//end while
        //sort the solutions
        result.Sort();
        return result;
    }//end bestGuess

    /**
	 * test for supported symbologies by checking the
	 * adequate width of each pair of elements
	 * and return the rest of the data
	 */
    protected bool TryEncodeSequence(int[] dataWidth, int widthPixel, out int[] sortData, out float[] resultData, out string resultString)
    {
        int check_sum = 0;
        for (int i = 0; i < dataWidth.Length; i++)
        {
            check_sum += dataWidth[i];
        }

        resultString = "";
        sortData = new int[dataWidth.Length - 1];
        resultData = new float[dataWidth.Length - 1];
        for (int i = 0; i < dataWidth.Length - 1; i++)
        {
            //calculate the width of a pair of elements
            float res = ((dataWidth[i] + dataWidth[i + 1]) * (float)widthPixel) / check_sum;
            int resI = (int)Math.Floor(res + 0.5f);
            //try to auto-correct small values
            if (res < 1.5f && res > 1)
            {
                res = 1.5f;
                resI = 2;
            }//end if
            else if (res > 12.5f && res <= 13.0f)
            {
                res = 12.5f;
                resI = 12;
            }//end if
            else if (resI < 2 || resI > 12)
            {//scale failed :(
                return false;
            }
            //store the approximation of the current result
            resultData[i] = res;
            sortData[i] = resI;

            //add the current unit width to the resultString (used as key in the cache)
            resultString = resultString + dataWidth[i].ToString() + ResourceStrings.DecodeString("", 61852);
        }

        resultString = resultString + dataWidth[dataWidth.Length - 1].ToString();
        return true;
    }//end TryEncodeSequence

    protected bool TryCheckSequence(int[] weights, int widthPixel, Bucket direction, out int plain, out int[] modules)
    {
        modules = new int[weights.Length + 1];
        if (direction == Bucket.Encode)
        {
            //the last two modules are fixed to one
            modules[weights.Length - 1] = 1;
            modules[weights.Length] = 1;
            plain = 2;
            for (int i = weights.Length - 2; i >= 0; i--)
            {
                modules[i] = weights[i] - modules[i + 1];
                plain += modules[i];
            }
            return plain == widthPixel;
        }//end if

        plain = 0;
        for (int first = 1; first < weights[0]; first++)
        {
            modules[0] = first;
            plain = first;
            int minOdd = 10;
            int minEven = 10;
            if (modules[0] < minEven)
                minEven = modules[0];
            for (int i = 1; i < weights.Length + 1; i++)
            {
                modules[i] = weights[i - 1] - modules[i - 1];
                plain += modules[i];
                if (i % 2 == 1 && modules[i] < minOdd)
                    minOdd = modules[i];
                if (i % 2 == 0 && modules[i] < minEven)
                    minEven = modules[i];
            }//end for i
            if (plain != widthPixel)
                return false;
            if (minOdd >= 1 && minEven >= 1)
            {
                if ((direction == Bucket.Odd && minOdd == 1) || (direction == Bucket.Even && minEven == 1) || direction == Bucket.Any)
                    return true;
            }//end if
        }//end for first
        return false;
    }//end TryCheckSequence

    protected int[] SplitOdd(int[] input, out int value)
    {
        value = 0;
        int[] result = new int[input.Length / 2];
        for (int i = 0; i < input.Length; i += 2)
        {
            value += (result[i / 2] = input[i]);
        }
        return result;
    }//end SplitOdd

    protected int[] SplitEven(int[] input, out int value)
    {
        value = 0;
        int[] result = new int[input.Length / 2];
        for (int i = 1; i < input.Length; i += 2)
        {
            value += (result[i / 2] = input[i]);
        }
        return result;
    }//end SplitEven

    protected int CountCombinations(int[] weights, int length, int start, bool isDecode)
    {
        int res = 0;//result
        int check = 0;
        int xcheckLength = 0;//overall sum of the first length weights
        for (int i = 0; i < length; i++)
        {
            xcheckLength += weights[i];
        }//end for i
        for (int j = 0; j < length - 1; j++)
        {
            int i1 = 1;
            check |= 1 << j;
            while (i1 < weights[j])
            {//for each value
                int poss = possiblePartialValue(xcheckLength - i1 - 1, length - j - 2);
                if (isDecode && check == 0 && xcheckLength - i1 - (length - j - 1) >= length - j - 1)
                {
                    poss -= possiblePartialValue(xcheckLength - i1 - (length - j), length - j - 2);
                }
                if (length - j - 1 > 1)
                {
                    int redundance = 0;
                    for (int j1 = xcheckLength - i1 - (length - j - 2); j1 > start; j1--)
                    { redundance += possiblePartialValue(xcheckLength - i1 - j1 - 1, length - j - 3); }
                    poss -= redundance * (length - 1 - j);
                }//end if
                else if ((xcheckLength - i1) > start)
                {
                    poss--;
                }//end else if
                res += poss;
                i1++;
                check = check & ~(1 << j);
            }//end while i
            xcheckLength -= i1;
        }//end for j
        return res;
    }//end CountCombinations

    //binomial coefficient n over k
    private int possiblePartialValue(int n, int k)
    {
        int minDenom;
        int maxDenom;
        if (n - k > k)
        {
            minDenom = k;
            maxDenom = n - k;
        }
        else
        {
            minDenom = n - k;
            maxDenom = k;
        }
        int result = 1;
        int divisor = 1;
        for (int i = n; i > maxDenom; i--)
        {
            result *= i;
            if (divisor <= minDenom)
            {
                result /= divisor;
                divisor++;
            }//end if
        }//end for
        while (divisor <= minDenom)
        {
            result /= divisor;
            divisor++;
        }//end while
        return result;
    }//end possiblePartialValue

    private Hashtable results_cache = new Hashtable();
}//end SolverBase
