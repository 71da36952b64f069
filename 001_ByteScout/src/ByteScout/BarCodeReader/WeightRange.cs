namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// The weight ranges of AAMVA element DCE; the value is the digit the data carries.
	/// </summary>
	public enum WeightRange : byte
	{
		/// <summary>Up to 31 kg (70 lb).</summary>
		UpTo70 = 0,
		/// <summary>32 to 45 kg (71 to 100 lb).</summary>
		From71To100 = 1,
		/// <summary>46 to 59 kg (101 to 130 lb).</summary>
		From101To130 = 2,
		/// <summary>60 to 70 kg (131 to 160 lb).</summary>
		From131To160 = 3,
		/// <summary>71 to 86 kg (161 to 190 lb).</summary>
		From161To190 = 4,
		/// <summary>87 to 100 kg (191 to 220 lb).</summary>
		From191To220 = 5,
		/// <summary>101 to 113 kg (221 to 250 lb).</summary>
		From221To250 = 6,
		/// <summary>114 to 127 kg (251 to 280 lb).</summary>
		From251To280 = 7,
		/// <summary>128 to 145 kg (281 to 320 lb).</summary>
		From281To320 = 8,
		/// <summary>Over 146 kg (320 lb).</summary>
		Over320 = 9
	}
}
