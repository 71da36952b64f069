/*
 * Corrects symbol errors in a codeword over GF(2^bits) with the Reed-Solomon/BCH decoding steps.
 * The constructor builds exponent and logarithm tables from the field polynomial, then a generator
 * polynomial, and stores a reversed copy of the word so that index j is the coefficient of x^j.
 * Decode computes syndromes, runs a Berlekamp-Massey iteration for the error locator, finds its
 * roots by Chien search and gets each error value with the Forney formula, XOR-ing it into the
 * stored word. Succeeded, CorrectedErrors and CorrectedWord reflect a decode only after Decode has
 * run.
 */
using System;

internal class BchDecoder
{
    /// <summary>
    /// Multiplicative order of the field, 2^bits − 1. Every exponent sum is reduced modulo this
    /// value, so bits = 8 gives 255.
    /// </summary>
    private readonly int _order;
    /// <summary>
    /// Exponent of the first consecutive root. Syndrome i is evaluated at alpha^(i + _firstRoot −
    /// 1).
    /// </summary>
    private readonly int _firstRoot;
    private readonly int[] _generator;
    private readonly int _bits;
    private readonly int _length;
    private readonly int _dataLength;
    /// <summary>
    /// Largest number of symbol errors that can be corrected: half the parity count by integer
    /// division, so 7 parity symbols give 3.
    /// </summary>
    private readonly int _capacity;
    private readonly int _syndromeCount;
    /// <summary>
    /// _exp maps an exponent to a field element and _log maps it back. In many arrays below, −1
    /// stands for the zero element, because zero has no logarithm.
    /// </summary>
    private readonly int[] _exp;
    private readonly int[] _log;
    private readonly int[] _word;
    private bool _succeeded;
    private int _corrected;
    /// <summary>
    /// Coefficients of the field polynomial below its leading term, lowest bit first. The
    /// constructor fills only the first ten entries.
    /// </summary>
    private readonly int[] _polynomial = new int[13];

    public int[] CorrectedWord
    {
        get
        {
            // Returns a reversed copy, which restores the caller's symbol order and keeps _word
            // private.
            int[] word = new int[_word.Length];
            Array.Copy(_word, word, _word.Length);
            Array.Reverse(word);
            return word;
        }
    }

    public bool Succeeded
    {
        get { return _succeeded; }
    }

    public int CorrectedErrors
    {
        get { return _corrected; }
    }

    /// <summary>
    /// Each entry of word must be a field element below 2^bits. BuildTables must run before
    /// BuildGenerator, because the generator is built from _exp and _log.
    /// </summary>
    public BchDecoder(int[] word, int parityCount, int bits, int polynomial, int firstRoot)
    {
        _length = word.Length;
        _dataLength = _length - parityCount;
        _capacity = parityCount / 2;
        _syndromeCount = 2 * _capacity;
        _bits = bits;
        _firstRoot = firstRoot;
        _generator = new int[1 << (_bits + 2)];
        _order = (1 << _bits) - 1;
        _exp = new int[_order + 1];
        _log = new int[_order + 1];

        for (int i = 0; i < 10; i++)
            _polynomial[i] = (polynomial & (1 << i)) == 0 ? 0 : 1;

        BuildTables();
        BuildGenerator();

        _word = new int[word.Length];
        Array.Copy(word, _word, _word.Length);
        Array.Reverse(_word);
        _succeeded = false;
        _corrected = 0;
    }

    /// <summary>
    /// Sets alpha^i = 1 &lt;&lt; i for i &lt; bits, and sets alpha^bits to the polynomial's lower
    /// terms. Each later power shifts the previous one left; when the top bit is set, it clears
    /// that bit and XORs in alpha^bits. For bits = 3 and polynomial 1011 this gives 1, 2, 4, 3, 6,
    /// 7, 5.
    /// </summary>
    private void BuildTables()
    {
        int mask = 1;
        _exp[_bits] = 0;

        for (int i = 0; i < _bits; i++)
        {
            _exp[i] = mask;
            _log[_exp[i]] = i;
            if (_polynomial[i] != 0)
                _exp[_bits] ^= mask;
            mask <<= 1;
        }

        _log[_exp[_bits]] = _bits;
        // After the loop, mask is 1 << bits; shifting it back gives the top bit used for overflow
        // tests.
        mask >>= 1;

        for (int i = _bits + 1; i < _order; i++)
        {
            if (_exp[i - 1] >= mask)
                _exp[i] = _exp[_bits] ^ ((_exp[i - 1] ^ mask) << 1);
            else
                _exp[i] = _exp[i - 1] << 1;
            _log[_exp[i]] = i;
        }

        _log[0] = -1;
    }

    /// <summary>
    /// Multiplies (x + alpha^firstRoot) by (x + alpha^(i + firstRoot − 1)) for i = 2 up to the
    /// parity count, working on coefficients in value form. The last loop turns every coefficient
    /// into log form.
    /// </summary>
    private void BuildGenerator()
    {
        _generator[0] = _exp[_firstRoot];
        _generator[1] = 1;

        for (int i = 2; i <= _length - _dataLength; i++)
        {
            _generator[i] = 1;
            for (int j = i - 1; j > 0; j--)
            {
                if (_generator[j] != 0)
                    _generator[j] = _generator[j - 1] ^ _exp[(_log[_generator[j]] + i + _firstRoot - 1) % _order];
                else
                    _generator[j] = _generator[j - 1];
            }
            _generator[0] = _exp[(_log[_generator[0]] + i + _firstRoot - 1) % _order];
        }

        for (int i = 0; i <= _length - _dataLength; i++)
            _generator[i] = _log[_generator[i]];
    }

    public void Decode(out float confidence)
    {
        int size = (1 << (_bits + 2)) + 10;
        int halfSize = (1 << (_bits + 1)) + 10;

        int[] discrepancy = new int[size];
        int[] degree = new int[size];
        int[] stepDiff = new int[size];
        int[] syndrome = new int[size];
        int[] shifted = new int[size];
        int[] evaluator = new int[halfSize];
        int[] roots = new int[halfSize];
        int[] locations = new int[halfSize];
        int[] errors = new int[size];
        int[] register = new int[halfSize];
        int[] omega = new int[size];
        int[] product = new int[size];
        int[] derivative = new int[size];

        confidence = 0f;

        // One row per Berlekamp-Massey step. The row being built is in value form, and each
        // finished row is converted to log form so it can serve later as the previous row.
        int[][] locator = new int[_order + 1][];
        for (int i = 0; i < locator.Length; i++)
            locator[i] = new int[size];

        int nonZero = 0;
        // S_i is the sum of word[j]·alpha^((i + firstRoot − 1)·j), stored as a logarithm. nonZero
        // counts how many syndromes are nonzero.
        for (int i = 1; i <= _syndromeCount; i++)
        {
            syndrome[i] = 0;
            for (int j = 0; j < _length; j++)
            {
                if (_word[j] != 0)
                    syndrome[i] ^= _exp[(_log[_word[j]] + (i + _firstRoot - 1) * j) % _order];
            }
            if (syndrome[i] != 0)
                nonZero++;
            syndrome[i] = _log[syndrome[i]];
        }

        // All syndromes are zero, so the word is already a codeword: no corrections are made and
        // confidence is 1.
        if (nonZero <= 0)
        {
            _corrected = 0;
            _succeeded = true;
            confidence = 1f;
            return;
        }

        syndrome[0] = 0;
        evaluator[0] = 0;

        for (int i = 1; i <= _order - _dataLength; i++)
            shifted[i] = syndrome[i];

        // Index 0 acts as the step before the first, with locator 1 and discrepancy 1, both in log
        // form. Index 1 starts with locator 1 in value form and discrepancy S1.
        discrepancy[0] = 0;
        discrepancy[1] = shifted[1];
        locator[0][0] = 0;
        locator[1][0] = 1;
        for (int i = 1; i < _syndromeCount; i++)
        {
            locator[0][i] = -1;
            locator[1][i] = 0;
        }
        degree[0] = 0;
        degree[1] = 0;
        stepDiff[0] = -1;
        stepDiff[1] = 0;

        int step = 0;
        // The loop stops after every syndrome is used, or once the locator degree exceeds half the
        // syndrome count.
        while (step < _syndromeCount && degree[step + 1] <= _syndromeCount / 2)
        {
            step++;
            // A zero discrepancy (log −1) carries the locator forward unchanged.
            if (discrepancy[step] == -1)
            {
                degree[step + 1] = degree[step];
                for (int i = 0; i <= degree[step]; i++)
                {
                    locator[step + 1][i] = locator[step][i];
                    locator[step][i] = _log[locator[step][i]];
                }
            }
            else
            {
                // Picks the earlier row with a nonzero discrepancy that has the largest step −
                // degree value.
                int previous = step - 1;
                while (discrepancy[previous] == -1 && previous > 0)
                    previous--;

                if (previous > 0)
                {
                    int j = previous;
                    do
                    {
                        j--;
                        if (discrepancy[j] != -1 && stepDiff[previous] < stepDiff[j])
                            previous = j;
                    } while (j > 0);
                }

                // The new degree is max(L_step, L_previous + step − previous).
                if (degree[step] > degree[previous] + step - previous)
                    degree[step + 1] = degree[step];
                else
                    degree[step + 1] = degree[previous] + step - previous;

                for (int i = 0; i < _syndromeCount; i++)
                    locator[step + 1][i] = 0;

                // Adds x^(step − previous)·(d_step / d_previous)·locator_previous. The division is
                // a subtraction of logs, and adding _order keeps the exponent non-negative.
                for (int i = 0; i <= degree[previous]; i++)
                {
                    if (locator[previous][i] != -1)
                        locator[step + 1][i + step - previous] =
                            _exp[(discrepancy[step] + _order - discrepancy[previous] + locator[previous][i]) % _order];
                }

                for (int i = 0; i <= degree[step]; i++)
                {
                    locator[step + 1][i] ^= locator[step][i];
                    locator[step][i] = _log[locator[step][i]];
                }
            }

            stepDiff[step + 1] = step - degree[step + 1];

            if (step < _syndromeCount)
            {
                // The next discrepancy is S_(step+1) plus the sum of locator_i·S_(step+1−i),
                // stored as a log.
                discrepancy[step + 1] = shifted[step + 1] != -1 ? _exp[shifted[step + 1]] : 0;
                for (int i = 1; i <= degree[step + 1]; i++)
                {
                    if (shifted[step + 1 - i] != -1 && locator[step + 1][i] != 0)
                        discrepancy[step + 1] ^= _exp[(shifted[step + 1 - i] + _log[locator[step + 1][i]]) % _order];
                }
                discrepancy[step + 1] = _log[discrepancy[step + 1]];
            }
        }

        // Row step now holds the final locator. A degree above _capacity means the errors cannot
        // be corrected, so Succeeded stays false.
        step++;
        if (degree[step] > _capacity)
            return;

        // Confidence is the share of capacity left unused: a capacity of 4 with 1 error gives
        // 0.75. Capacity 0 cannot reach this line, because with no syndromes the early return has
        // already been taken.
        confidence = (_capacity - degree[step]) / (float)_capacity;

        for (int i = 0; i <= degree[step]; i++)
            locator[step][i] = _log[locator[step][i]];

        for (int i = 1; i <= degree[step]; i++)
            register[i] = locator[step][i];

        // Chien search. register[j] starts as the log of coefficient j and gains j on each pass,
        // so pass i evaluates the locator at alpha^i. A zero sum marks a root, and its error
        // location is the inverse, _order − i.
        int found = 0;
        for (int i = 1; i <= _order; i++)
        {
            int sum = 1;
            for (int j = 1; j <= degree[step]; j++)
            {
                if (register[j] != -1)
                {
                    register[j] = (register[j] + j) % _order;
                    sum ^= _exp[register[j]];
                }
            }
            if (sum == 0)
            {
                roots[found] = i;
                locations[found] = _order - i;
                found++;
            }
        }

        // The number of roots must equal the locator degree; otherwise the word is treated as
        // uncorrectable.
        if (found != degree[step])
            return;

        // shifted[0] = 0 is the log of 1, so omega becomes (1 + S(x))·locator truncated to the
        // syndrome count: the error evaluator, in log form.
        shifted[0] = 0;

        for (int i = 1; i <= _syndromeCount; i++)
            omega[i] = 0;

        for (int i = 0; i <= _syndromeCount; i++)
        {
            for (int j = 0; j <= degree[step]; j++)
            {
                if (i + j <= _syndromeCount && shifted[i] != -1 && locator[step][j] != -1)
                    omega[i + j] ^= _exp[(shifted[i] + locator[step][j]) % _order];
            }
        }

        for (int i = 0; i <= _syndromeCount; i++)
            omega[i] = _log[omega[i]];

        int count = degree[step];

        for (int i = 1; i <= count; i++)
            product[i] = 0;

        // evaluator[0] is 0, so product is simply the locator copied into log form.
        for (int j = 0; j <= degree[step]; j++)
        {
            if (evaluator[0] != -1 && locator[step][j] != -1)
                product[j] ^= _exp[(evaluator[0] + locator[step][j]) % _order];
        }

        for (int i = 0; i <= count; i++)
            product[i] = _log[product[i]];

        for (int i = 0; i <= count; i++)
            derivative[i] = -1;

        // In characteristic 2 the formal derivative keeps only odd powers, moving coefficient i to
        // i − 1. For example, 1 + a·x + b·x² + c·x³ becomes a + c·x².
        for (int i = 0; i <= count; i++)
        {
            if (i % 2 != 0)
                derivative[i - 1] = product[i];
        }

        bool outside = false;
        // Forney formula: each error value is omega evaluated at the root, multiplied by
        // alpha^(location·(2 − firstRoot)) and divided by the derivative at the root.
        for (int r = 0; r < count; r++)
        {
            int location = locations[r];
            errors[location] = 0;
            for (int j = 0; j <= _syndromeCount; j++)
            {
                if (omega[j] != -1 && roots[r] != -1)
                    errors[location] ^= _exp[(omega[j] + j * roots[r]) % _order];
            }

            if (errors[location] != 0 && location != -1)
                errors[location] = _exp[(_log[errors[location]] + location * (2 - _firstRoot + _order)) % _order];

            if (errors[location] != 0)
            {
                errors[location] = _log[errors[location]];

                int denominator = 0;
                for (int j = 0; j <= count; j++)
                {
                    if (derivative[j] != -1 && roots[r] != -1)
                        denominator ^= _exp[(derivative[j] + j * roots[r]) % _order];
                }

                errors[location] = _exp[(errors[location] - _log[denominator] + _order) % _order];

                // A location beyond the stored word cannot be patched, so the decode is marked as
                // failed.
                if (location < _word.Length)
                    _word[location] ^= errors[location];
                else
                    outside = true;
            }
        }

        _corrected = count;
        _succeeded = !outside;
    }
}
