/// <summary>
/// Holds an unsigned binary number as a fixed-width array of bits, least significant first, and
/// does ripple-carry addition and subtraction, shift-and-add multiplication and bitwise long
/// division on it. Sums, differences and products keep the left operand's width, so bits carried
/// past it are dropped. Divide does its per-step arithmetic in decimal through ToDecimal and the
/// decimal constructors, and GetByte reads the bits back in groups of eight.
/// </summary>
internal class BitSequence
{
	private bool[] bits;

	public int Length => bits.Length;

	/// <summary>
	/// Index of the highest set bit plus one, the minimal width of the value; 0 when no bit is set,
	/// and 3 for 0110 stored in eight bits.
	/// </summary>
	public int SignificantBits
	{
		get
		{
			for (int num = bits.Length - 1; num >= 0; num--)
			{
				if (bits[num])
				{
					return num + 1;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Fills the low bits by repeated halving and leaves higher bits false; zero or negative values
	/// leave every bit false, and value must fit in length bits or the index runs past the array.
	/// </summary>
	public BitSequence(int length, int value)
	{
		bits = new bool[length];
		int num = 0;
		while (value > 0)
		{
			bits[num++] = value % 2 == 1;
			value /= 2;
		}
	}

	/// <summary>
	/// Same bit filling as the int overload, using decimal.Floor so values beyond the int range can
	/// be split.
	/// </summary>
	public BitSequence(int length, decimal value)
	{
		bits = new bool[length];
		int num = 0;
		while (value > decimal.Zero)
		{
			bits[num++] = value % new decimal(2) == decimal.One;
			value = decimal.Floor(value / new decimal(2));
		}
	}

	/// <summary>
	/// Width is exactly the number of bits value needs: 6 gives bits[0..2] = false, true, true, and
	/// 0 gives Length 0.
	/// </summary>
	public BitSequence(int value)
	{
		System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
		int num = value;
		for (int num2 = 0; num > num2; num /= 2)
		{
			arrayList.Add(num % 2 == 1);
		}
		bits = new bool[arrayList.Count];
		for (int i = 0; i < arrayList.Count; i++)
		{
			bits[i] = (bool)arrayList[i];
		}
	}

	/// <summary>
	/// Decimal counterpart of the width-from-value constructor; zero or negative values give Length
	/// 0.
	/// </summary>
	public BitSequence(decimal value)
	{
		System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
		decimal num = value;
		while (num > decimal.Zero)
		{
			arrayList.Add(num % new decimal(2) == decimal.One);
			num = decimal.Floor(num / new decimal(2));
		}
		bits = new bool[arrayList.Count];
		for (int i = 0; i < arrayList.Count; i++)
		{
			bits[i] = (bool)arrayList[i];
		}
	}

	/// <summary>
	/// Copies the array so the operators can change the copy without touching their operands.
	/// </summary>
	public BitSequence(BitSequence other)
	{
		bits = new bool[other.bits.Length];
		System.Array.Copy(other.bits, bits, bits.Length);
	}

	/// <summary>
	/// Adds bit and carry into bits[index] in place, keeping the low bit of the sum and returning
	/// the new carry; 1+1+1 stores 1 and returns true.
	/// </summary>
	private bool AddBit(int index, bool bit, bool carry)
	{
		bool flag = bits[index];
		switch ((flag ? 1 : 0) + (bit ? 1 : 0) + (carry ? 1 : 0))
		{
		case 0:
			bits[index] = false;
			carry = false;
			break;
		case 1:
			bits[index] = true;
			carry = false;
			break;
		case 2:
			bits[index] = false;
			carry = true;
			break;
		case 3:
			bits[index] = true;
			carry = true;
			break;
		}
		return carry;
	}

	/// <summary>
	/// Subtracts bit and borrow from bits[index] in place; a negative difference stores the value
	/// plus 2 and returns a borrow, so 0-1-1 = -2 stores 0 with borrow.
	/// </summary>
	private bool SubtractBit(int index, bool bit, bool borrow)
	{
		bool flag = bits[index];
		switch ((flag ? 1 : 0) - (bit ? 1 : 0) - (borrow ? 1 : 0))
		{
		case -2:
			bits[index] = false;
			borrow = true;
			break;
		case -1:
			bits[index] = true;
			borrow = true;
			break;
		case 0:
			bits[index] = false;
			borrow = false;
			break;
		case 1:
			bits[index] = true;
			borrow = false;
			break;
		}
		return borrow;
	}

	public static BitSequence operator +(BitSequence left, BitSequence right)
	{
		BitSequence result = new BitSequence(left);
		bool carry = false;
		int num;
		// right must be no wider than left, since its indices address the copy of left directly.
		for (num = 0; num < right.Length; num++)
		{
			carry = result.AddBit(num, right.bits[num], carry);
		}
		// A carry out of the top bit is dropped, so the sum wraps modulo 2 to the power Length.
		while (carry && num < result.Length)
		{
			carry = result.AddBit(num++, bit: false, carry);
		}
		return result;
	}

	public static BitSequence operator -(BitSequence left, BitSequence right)
	{
		BitSequence result = new BitSequence(left);
		bool borrow = false;
		int num;
		for (num = 0; num < right.Length; num++)
		{
			borrow = result.SubtractBit(num, right.bits[num], borrow);
		}
		// A borrow out of the top bit is dropped the same way, so 3 - 5 in four bits gives 1110
		// (14).
		while (borrow && num < result.Length)
		{
			borrow = result.SubtractBit(num++, bit: false, borrow);
		}
		return result;
	}

	/// <summary>
	/// Bits moved past the top are lost and the low count bits are zero.
	/// </summary>
	public BitSequence ShiftLeft(int count)
	{
		BitSequence result = new BitSequence(Length, 0);
		for (int i = 0; i + count < Length; i++)
		{
			result.bits[i + count] = bits[i];
		}
		return result;
	}

	/// <summary>
	/// For each set bit i of right, left shifted by i is added; in four bits 3 × 5 gives 15 but 3 ×
	/// 6 wraps to 2.
	/// </summary>
	public static BitSequence operator *(BitSequence left, BitSequence right)
	{
		BitSequence result = new BitSequence(left.bits.Length, 0);
		for (int i = 0; i < right.SignificantBits; i++)
		{
			if (right.bits[i])
			{
				result = result + left.ShiftLeft(i);
			}
		}
		return result;
	}

	/// <summary>
	/// Long division one dividend bit per step: part starts with the dividend's top num bits and
	/// num3 counts the lower bits still to bring down. Each step divides part by the divisor,
	/// pushes the 0 or 1 digit into the quotient's bottom and appends the next dividend bit to the
	/// shifted remainder. Since part stays below twice the divisor the digit never exceeds 1.
	/// Example: 13 (1101) by 3 (11) gives digits 1, 0, 0, so quotient 4, remainder 1.
	/// </summary>
	public void Divide(BitSequence divisor, out BitSequence quotient, out BitSequence remainder)
	{
		int bitCount = SignificantBits;
		int num = divisor.SignificantBits;
		decimal num2 = divisor.ToDecimal();
		BitSequence part = new BitSequence(num + 1, 0);
		int num3;
		if (num < bitCount)
		{
			for (int i = 0; i < num; i++)
			{
				part.bits[i] = bits[bitCount - num + i];
			}
			num3 = bitCount - num;
		}
		else
		{
			// A dividend no wider than the divisor goes into part whole, and a single step gives
			// the result.
			for (int j = 0; j < bitCount; j++)
			{
				part.bits[j] = bits[j];
			}
			num3 = 0;
		}
		quotient = new BitSequence(Length, 0);
		while (true)
		{
			decimal num5 = part.ToDecimal();
			decimal num6 = decimal.Floor(num5 / num2);
			decimal num7 = num5 % num2;
			quotient = quotient.ShiftLeft(1);
			quotient.bits[0] = num6 == decimal.One;
			remainder = new BitSequence(num + 1, num7);
			// Post-decrement: the loop ends after the step that used dividend bit 0, leaving that
			// step's remainder in the out parameter.
			if (num3-- <= 0)
			{
				break;
			}
			part = remainder.ShiftLeft(1);
			part.bits[0] = bits[num3];
		}
	}

	/// <summary>
	/// Prepending makes the string read most significant bit first, with leading zeros up to
	/// Length.
	/// </summary>
	public override string ToString()
	{
		string text = "";
		for (int i = 0; i < bits.Length; i++)
		{
			bool flag = bits[i];
			text = ((!flag) ? ("0" + text) : ("1" + text));
		}
		return text;
	}

	public int ToInt()
	{
		int num = 0;
		int num2 = 1;
		for (int i = 0; i < bits.Length; i++)
		{
			num += (bits[i] ? num2 : 0);
			num2 *= 2;
		}
		return num;
	}

	/// <summary>
	/// Stops at SignificantBits, so leading zero bits are skipped.
	/// </summary>
	public decimal ToDecimal()
	{
		decimal num = default(decimal);
		decimal num2 = decimal.One;
		for (int i = 0; i < SignificantBits; i++)
		{
			num += (bits[i] ? num2 : decimal.Zero);
			num2 *= new decimal(2);
		}
		return num;
	}

	/// <summary>
	/// Reads bits 8*index to 8*index+7 with the lowest as bit 0; Length must reach 8*(index+1).
	/// </summary>
	public int GetByte(int index)
	{
		int num = 8 * index;
		int num2 = 0;
		for (int i = 0; i < 8; i++)
		{
			num2 += (bits[num + i] ? (1 << i) : 0);
		}
		return num2;
	}
}
