using System;

/// <summary>
/// The field GF(2^m) that ReedSolomonDecoder2 corrects codewords over, built from a primitive
/// polynomial (see BitMath.FieldPolynomials). Polynomials are coefficient arrays with the highest power first.
/// </summary>
internal class GaloisField
{
	/// <summary>
	/// Powers of the generator: ExpTable[i] is alpha^i, for i from 0 to Size.
	/// </summary>
	public readonly int[] ExpTable;

	private readonly int[] logTable;

	/// <summary>
	/// Number of non-zero elements, 2^m - 1; alpha^Size is 1.
	/// </summary>
	public readonly int Size;

	public GaloisField(int wordSize, int polynomial)
	{
		Size = (1 << wordSize) - 1;
		ExpTable = new int[Size + 1];
		logTable = new int[Size + 1];
		int value = 1;
		for (int i = 0; i <= Size; i++)
		{
			ExpTable[i] = value;
			value <<= 1;
			if (value > Size)
			{
				value ^= polynomial;
			}
		}
		for (int i = 0; i < Size; i++)
		{
			logTable[ExpTable[i]] = i;
		}
	}

	public int Multiply(int a, int b)
	{
		if (a == 0 || b == 0)
		{
			return 0;
		}
		return ExpTable[(logTable[a] + logTable[b]) % Size];
	}

	public int Divide(int a, int b)
	{
		if (b == 0)
		{
			throw new DivideByZeroException();
		}
		if (a == 0)
		{
			return 0;
		}
		return ExpTable[(logTable[a] - logTable[b] + Size) % Size];
	}

	/// <summary>
	/// The value of the polynomial at x (Horner's rule).
	/// </summary>
	public int EvaluatePolynomial(int[] polynomial, int x)
	{
		int result = 0;
		for (int i = 0; i < polynomial.Length; i++)
		{
			result = Multiply(result, x) ^ polynomial[i];
		}
		return result;
	}

	public int[] ScalePolynomial(int[] polynomial, int factor)
	{
		int[] result = new int[polynomial.Length];
		for (int i = 0; i < polynomial.Length; i++)
		{
			result[i] = Multiply(polynomial[i], factor);
		}
		return result;
	}

	/// <summary>
	/// The sum (XOR) of two polynomials, aligned at their lowest powers.
	/// </summary>
	public int[] AddPolynomials(int[] a, int[] b)
	{
		int[] result = new int[Math.Max(a.Length, b.Length)];
		for (int i = 0; i < a.Length; i++)
		{
			result[i + result.Length - a.Length] = a[i];
		}
		for (int i = 0; i < b.Length; i++)
		{
			result[i + result.Length - b.Length] ^= b[i];
		}
		return result;
	}

	public int[] MultiplyPolynomials(int[] a, int[] b)
	{
		int[] result = new int[a.Length + b.Length - 1];
		for (int i = 0; i < a.Length; i++)
		{
			for (int j = 0; j < b.Length; j++)
			{
				result[i + j] ^= Multiply(a[i], b[j]);
			}
		}
		return result;
	}
}
