/// <summary>
/// Small values 1 to 8 plus codes above 32000; Option3Alias and Option4Alias share the values 3 and
/// 4.
/// </summary>
internal enum Opcode
{
	Option1 = 1,
	Option2,
	Option3,
	Option3Alias = 3,
	Option4 = 4,
	Option4Alias = 4,
	Option5 = 5,
	Option6 = 6,
	Option7 = 7,
	Code32766 = 32766,
	Code32771 = 32771,
	Code32773 = 32773,
	Code32809 = 32809,
	Code32895 = 32895,
	Code32896 = 32896,
	Code32897 = 32897,
	Code32898 = 32898,
	Code32908 = 32908,
	Code32909 = 32909,
	Code32946 = 32946,
	/// <summary>
	/// Without the explicit 8, this member would follow Code32946 as 32947, the value Code32947
	/// holds.
	/// </summary>
	Option8 = 8,
	Code32947 = 32947,
	Code34661 = 34661,
	Code34676 = 34676,
	Code34677 = 34677,
	Code34712 = 34712
}
