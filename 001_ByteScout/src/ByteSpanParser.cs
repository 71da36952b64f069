/// <summary>
/// Holds a movable window (start, length) over a shared byte array and reads it as ASCII text
/// without allocating. ParseInt and ParseDouble turn a decimal token into a number, EqualsText
/// compares it exactly, and ToString copies it out. SetRange must place the window first, and no
/// bounds are checked.
/// </summary>
internal class ByteSpanParser
{
	internal int Start
	{
		get
		{
			return this.start;
		}
	}

	internal int Length
	{
		get
		{
			return this.length;
		}
	}

	internal ByteSpanParser(byte[] data)
	{
		this.data = data;
	}

	internal void SetRange(int start, int length)
	{
		this.start = start;
		this.length = length;
	}

	/// <summary>
	/// Scans right to left from the last byte down to start + 1, summing digits with a growing
	/// place value. At a '.', the bytes to its left are summed as the integer part, and then the
	/// first byte is read as a digit, '-', '+' or '.'. For "-12.5": 5 gives num 5 and num2 10, the
	/// dot sends 2 and 1 to num3 = 12, and '-' sets the sign, giving (12 + 5/10) * -1 = -12.5.
	/// </summary>
	internal double ParseDouble(out bool success)
	{
		int i = this.length;
		if (i != 0)
		{
			int num = 0;
			int num2 = 1;
			int num3 = 0;
			int num4 = 1;
			bool flag2 = false;
			for (int j = this.start + this.length - 1; j > this.start; j--)
			{
				if (this.data[j] >= 48 && this.data[j] <= 57)
				{
					num += (this.data[j] - 48) * num2;
					num2 *= 10;
				}
				else if (this.data[j] == 46)
				{
					for (int k = j - 1; k > this.start; k--)
					{
						if (this.data[k] >= 48 && this.data[k] <= 57)
						{
							num3 += (this.data[k] - 48) * num4;
							num4 *= 10;
						}
						else
						{
							success = false;
							return 0.0;
						}
					}
					flag2 = true;
					break;
				}
				else
				{
					success = false;
					return 0.0;
				}
			}
			int num5 = 1;
			if (this.data[this.start] >= 48 && this.data[this.start] <= 57)
			{
				if (flag2)
				{
					num3 += (this.data[this.start] - 48) * num4;
				}
				else
				{
					num += (this.data[this.start] - 48) * num2;
				}
			}
			else if (this.data[this.start] == 45)
			{
				num5 = -1;
			}
			else if (this.data[this.start] == 46)
			{
				flag2 = true;
			}
			else
			{
				if (this.data[this.start] != 43)
				{
					success = false;
					return 0.0;
				}
			}
			success = true;
			// With no dot, num holds the whole integer. A token such as ".25" gives 25/100 = 0.25,
			// and a lone sign byte returns 0 with success true.
			if (!flag2)
			{
				return num * num5;
			}
			return (num3 + num / (double)num2) * num5;
		}
		success = false;
		return 0.0;
	}

	/// <summary>
	/// Uses the same right-to-left digit sum as ParseDouble, with no dot allowed: "-42" sums 2 and
	/// then 40, and the leading '-' negates the total.
	/// </summary>
	internal int ParseInt(out bool success)
	{
		int i = this.length;
		if (i != 0)
		{
			int num = 0;
			int num2 = 1;
			for (int j = this.start + this.length - 1; j > this.start; j--)
			{
				if (this.data[j] >= 48 && this.data[j] <= 57)
				{
					num += (this.data[j] - 48) * num2;
					num2 *= 10;
				}
				else
				{
					success = false;
					return 0;
				}
			}
			if (this.data[this.start] >= 48 && this.data[this.start] <= 57)
			{
				num += (this.data[this.start] - 48) * num2;
			}
			else if (this.data[this.start] == 45)
			{
				num = -num;
			}
			else if (this.data[this.start] != 43)
			{
				success = false;
				return 0;
			}
			success = true;
			return num;
		}
		success = false;
		return 0;
	}

	/// <summary>
	/// Compares each byte with the char's code, so the match is exact and case-sensitive.
	/// </summary>
	internal bool EqualsText(string text)
	{
		if (text.Length == this.length)
		{
			int i = 0;
			while (i < this.length)
			{
				if (this.data[i + this.start] != text[i])
				{
					return false;
				}
				i++;
			}
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		char[] array = new char[this.length];
		int num = 0;
		char[] array2 = array;
		int num2 = 0;
		while (num2 < this.length)
		{
			// Each byte becomes the char with the same code, with no decoding step.
			array2[num + num2] = (char)this.data[this.start + num2];
			num2++;
		}
		return new string(array2);
	}

	private readonly byte[] data;

	private int start;

	private int length;
}
