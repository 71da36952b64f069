/*
 * Checks a dash-separated license key and decodes the level and eight feature flags carried in it.
 * ValidateKey strips the dashes and XORs each hex digit with the last four digits of the key,
 * taken in turn. Fixed positions of the result are then read: a CRC, the level, a feature byte, a
 * 16-bit value and, for one key length, an expiry date. The key passes only when the CRC of
 * ThirdPart, FirstPart and SecondPart and the 16-bit value match Checksum, so those properties
 * must be set before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

internal class LicenseKey
{
	byte featureByte = 0;

	public bool FeatureBit0 = false, FeatureBit1 = false, FeatureBit2 = false, FeatureBit3 = false, FeatureBit4 = false, FeatureBit5 = false, FeatureBit6 = false, FeatureBit7 = false;
	byte level = 0;
	string firstPart;

	string secondPart;
	string thirdPart;

	Int16 checksum = 0;

	string key;


	public byte Level
	{
		get
		{
			return level;
		}
		set
		{
			// Values 16 and above are stored as 15; ValidateKey writes the field directly, but a
			// single hex digit is never above 15 anyway.
			level = (value < 16) ? value : (byte)15;
		}
	}


	public string FirstPart
	{
		get
		{
			return firstPart;
		}
		set
		{
			firstPart = value;
		}
	}



	public string SecondPart
	{
		get
		{
			return secondPart;
		}
		set
		{
			secondPart = value;
		}
	}



	public string ThirdPart
	{
		get
		{
			return thirdPart;
		}
		set
		{
			thirdPart = value;
		}
	}


	public Int16 Checksum
	{
		get
		{
			return checksum;
		}
		set
		{
			checksum = value;
		}
	}



	public string Key
	{
		get
		{
			return key;
		}
		set
		{
			key = value;
		}
	}

	public bool ValidateKey(ref bool expired, ref DateTime expirationDate)
	{
		bool result = false;

		if (string.IsNullOrEmpty(Key)) return false;
		if (Key.Length != 23 && Key.Length != 33) return false;

		string sourceString = Key;
		// Key is overwritten with the dash-free text, so after this call it no longer holds the
		// value that was passed in.
		Key = "";
		try
		{
			for (int i = 0; i < sourceString.Length; i++)
			{
				if (sourceString[i] != '-')
				{
					Key += sourceString[i].ToString();
				}
			}

			int keyLength = Key.Length;

			string encryptionKey = Key.Substring(Key.Length - 4, 4);

			sourceString = Key.Substring(0, Key.Length - 4);

			int st = 0;
			string s;

			while (st < sourceString.Length)
			{
				for (int key_pos = 0; key_pos < encryptionKey.Length; key_pos++)
				{
					// Both digits are below 16, so a1 ^ b1 is one hex digit and the string length
					// never changes; for example, 'A' (10) XOR '3' gives 9, written as "9".
					int a1 = int.Parse(sourceString[st].ToString(), System.Globalization.NumberStyles.HexNumber);
					int b1 = int.Parse(encryptionKey[key_pos].ToString(), System.Globalization.NumberStyles.HexNumber);

					s = string.Format("{0:X}", a1 ^ b1);

					sourceString = sourceString.Remove(st, 1);
					sourceString = sourceString.Insert(st, s);

					st += 1;
					if (st >= sourceString.Length) break;

				}

			}


			s = sourceString.Substring(11, 4);

			#region date
			// check date
			if (keyLength == 27)
			{
				// Decoded characters 15 to 22 hold the date; expired is set only on this path,
				// when that date falls before the build date.
				DateTime dt = DateTime.ParseExact(sourceString.Substring(15, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
				expirationDate = dt;
				DateTime dtnew = DateTime.ParseExact(BuildInfo.BuildDate, "yyyyMMdd", CultureInfo.InvariantCulture);
				if (dt < dtnew)
				{
					expired = true;
					return false;
				}
			}
			#endregion

			// decode license data from the symbol string
			int lt = int.Parse(s[0].ToString(), System.Globalization.NumberStyles.HexNumber) * 4096;
			lt += int.Parse(s[1].ToString(), System.Globalization.NumberStyles.HexNumber) * 256;
			lt += int.Parse(s[2].ToString(), System.Globalization.NumberStyles.HexNumber) * 16;
			lt += int.Parse(s[3].ToString(), System.Globalization.NumberStyles.HexNumber);
			// Four hex digits are weighted 4096, 256, 16 and 1; for example, "01F4" gives 500.
			UInt16 nt_lt_value = (UInt16)(lt);

			s =  sourceString.Substring(9, 2);

			featureByte = (byte)(int.Parse(s[0].ToString(), System.Globalization.NumberStyles.HexNumber)*16 + int.Parse(s[1].ToString(), System.Globalization.NumberStyles.HexNumber));
			FeatureBit7 = ((featureByte >> 7 & 1) == 1);
			FeatureBit6 = ((featureByte >> 6 & 1) == 1);
			FeatureBit5 = ((featureByte >> 5 & 1) == 1);
			FeatureBit4 = ((featureByte >> 4 & 1) == 1);
			FeatureBit3 = ((featureByte >> 3 & 1) == 1);
			FeatureBit2 = ((featureByte >> 2 & 1) == 1);
			FeatureBit1 = ((featureByte >> 1 & 1) == 1);
			FeatureBit0 = ((featureByte & 1) == 1);

			s = sourceString.Substring(8, 1);
			level = (byte)(int.Parse(s[0].ToString(), System.Globalization.NumberStyles.HexNumber));
			string sum = ThirdPart + FirstPart + SecondPart;

			s = "";
			for (int i = 0; i < sum.Length; i++)
			{
				// Characters at or below the space code are dropped before the CRC is taken.
				if (sum[i] > ' ') s += sum[i].ToString();
			}
			Crc32 crc32 = new Crc32();
			uint crc = (uint)crc32.ComputeString(s);

			// The CRC is written as uppercase hex without leading zeros and compared with the
			// first eight decoded characters.
			s = string.Format("{0:X}", crc);
			sourceString = sourceString.Remove(8, sourceString.Length - 8);

			sourceString = sourceString.ToUpper();
			s = s.ToUpper();

			result = (s == sourceString) && (nt_lt_value == Checksum);
		}
		catch
		{
			// Any parse, substring or date error makes the key invalid instead of throwing.
			return false;
		}
		return result;
	}
}
