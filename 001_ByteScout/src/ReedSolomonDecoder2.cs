/*
 * Corrects a Reed–Solomon codeword whose last eccCount symbols are check symbols and places the
 * corrected message symbols in Data. TryDecode computes syndromes and stops if all are zero.
 * Otherwise it finds the error locator by Berlekamp–Massey, finds its roots by exhaustive search,
 * and applies Forney-style magnitudes. It returns false when the errors cannot be located
 * consistently.
 */
using System;
using System.Collections.Generic;

class ReedSolomonDecoder2
{
	private GaloisField field;
	private int[] received;
	private int eccCount;
	private bool zeroBasedSyndromes;
	public int[] Data;
	public ReedSolomonDecoder2(GaloisField field, int[] received, int eccCount, bool zeroBasedSyndromes)
	{
		this.field = field;
		this.received = received;
		this.eccCount = eccCount;
		this.zeroBasedSyndromes = zeroBasedSyndromes;
		// Data holds the first received.Length − eccCount symbols and starts as an unmodified
		// copy.
		this.Data = new int[received.Length - eccCount];
		Array.Copy(received, this.Data, this.Data.Length);
	}
	public bool TryDecode()
	{
		int[] syndromes;
		bool noErrors = this.ComputeSyndromes(this.received, this.eccCount, this.zeroBasedSyndromes, out syndromes);
		if (noErrors)
		{
			Array.Copy(this.received, this.Data, this.received.Length - this.eccCount);
		}
		else
		{
			int[] locations = this.FindErrorLocations(syndromes, this.received.Length);
			if (locations == null)
			{
				return false;
			}
			this.CorrectErrors(this.received, syndromes, locations);
		}
		return true;
	}
	/// <summary>
	/// Syndrome i is the codeword evaluated at ExpTable[i + start], where start is 0 or 1. All zero
	/// means no detected error.
	/// </summary>
	private bool ComputeSyndromes(int[] codeword, int count, bool zeroBased, out int[] syndromes)
	{
		int start = zeroBased ? 0 : 1;
		syndromes = new int[count];
		bool result = true;
		for (int i = 0; i < count; i++)
		{
			if ((syndromes[i] = this.field.EvaluatePolynomial(codeword, this.field.ExpTable[i + start])) != 0)
			{
				result = false;
			}
		}
		return result;
	}
	private int[] FindErrorLocations(int[] syndromes, int length)
	{
		int[] locator = new int[]
		{
			1
		};
		int[] previous = new int[]
		{
			1
		};
		// Each step shifts previous by one power by appending 0 and computes the discrepancy from
		// the current locator and earlier syndromes. A nonzero discrepancy updates the locator,
		// swapping with a scaled copy of previous when previous is longer.
		for (int step = 0; step < syndromes.Length; step++)
		{
			previous = this.AppendCoefficient(previous, 0);
			int discrepancy = syndromes[step];
			for (int i = 1; i < locator.Length; i++)
			{
				discrepancy ^= this.field.Multiply(locator[locator.Length - 1 - i], syndromes[step - i]);
			}
			if (discrepancy != 0)
			{
				if (previous.Length > locator.Length)
				{
					int[] scaled = this.field.ScalePolynomial(previous, discrepancy);
					previous = this.field.ScalePolynomial(locator, this.field.Divide(1, discrepancy));
					locator = scaled;
				}
				locator = this.field.AddPolynomials(locator, this.field.ScalePolynomial(previous, discrepancy));
			}
		}
		int errorCount = locator.Length - 1;
		// The locator's degree is the error count. More than eccCount / 2 errors cannot be
		// corrected: with 10 syndromes, 6 errors return null.
		if (errorCount * 2 > syndromes.Length)
		{
			return null;
		}
		LinkedList<int> positions = new LinkedList<int>();
		// Tests the candidate ExpTable[Size − index] for each index and records array position
		// length − 1 − index. A root count that differs from the degree means the locator is
		// inconsistent.
		for (int index = 0; index < length; index++)
		{
			if (this.field.EvaluatePolynomial(locator, this.field.ExpTable[this.field.Size - index]) == 0)
			{
				positions.AddLast(length - 1 - index);
			}
		}
		if (positions.Count != errorCount)
		{
			return null;
		}
		int[] result = new int[positions.Count];
		positions.CopyTo(result, 0);
		return result;
	}
	private void CorrectErrors(int[] codeword, int[] syndromes, int[] positions)
	{
		int[] locator = new int[]
		{
			1
		};
		for (int i = 0; i < positions.Length; i++)
		{
			// Rebuilds the locator from the found positions as the product of [root, 1] factors.
			int root = this.field.ExpTable[codeword.Length - 1 - positions[i]];
			locator = this.field.MultiplyPolynomials(locator, new int[]
			{
				root,
				1
			});
		}
		// Prepends 1 to the first 2·e syndromes and reverses them. After multiplying by the
		// locator, the last 2·e coefficients form the evaluator.
		int[] syndromePolynomial = new int[positions.Length * 2 + 1];
		Array.Copy(syndromes, 0, syndromePolynomial, 1, positions.Length * 2);
		syndromePolynomial[0] = 1;
		Array.Reverse(syndromePolynomial);
		syndromePolynomial = this.field.MultiplyPolynomials(syndromePolynomial, locator);
		int[] evaluator = new int[positions.Length * 2];
		Array.Copy(syndromePolynomial, syndromePolynomial.Length - positions.Length * 2, evaluator, 0, positions.Length * 2);
		// Keeps every second locator coefficient. In characteristic 2 the formal derivative has
		// only alternate terms, so the result is evaluated at inverse² below.
		int[] derivative = new int[locator.Length / 2];
		int source = locator.Length % 2;
		int target = 0;
		while (source < locator.Length)
		{
			derivative[target] = locator[source];
			source += 2;
			target++;
		}
		Array.Copy(codeword, this.Data, this.Data.Length);
		for (int j = 0; j < positions.Length; j++)
		{
			// Positions at or past Data.Length lie in the check symbols and are not copied out, so
			// they need no correction.
			if (positions[j] >= this.Data.Length)
			{
				continue;
			}
			// Equals ExpTable[Size − e] for e = length − 1 − position, the same value the root
			// search matched.
			int inverse = this.field.ExpTable[positions[j] + this.field.Size + 1 - codeword.Length];
			int numerator = this.field.EvaluatePolynomial(evaluator, inverse);
			int denominator = this.field.EvaluatePolynomial(derivative, this.field.Multiply(inverse, inverse));
			int magnitude = this.field.Divide(numerator, this.field.Multiply(inverse, denominator));
			this.Data[positions[j]] ^= magnitude;
		}
	}
	/// <summary>
	/// Copies polynomial and appends one coefficient; appending 0 shifts by one power.
	/// </summary>
	private int[] AppendCoefficient(int[] polynomial, int coefficient)
	{
		int[] result = new int[polynomial.Length + 1];
		for (int i = 0; i < polynomial.Length; i++)
		{
			result[i] = polynomial[i];
		}
		result[polynomial.Length] = coefficient;
		return result;
	}
}
