/// <summary>
/// Values 0 to 6 and 8 to 10, then 32844 and 32845; no member is 7.
/// </summary>
internal enum LineStyle2
{
	Option0,
	Option1,
	Option2,
	Option3,
	Option4,
	Option5,
	Option6,
	Option8 = 8,
	Option9,
	Option10,
	Code32844 = 32844,
	Code32845 = 32845
}
