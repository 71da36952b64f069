/// <summary>
/// Values run from 0 to 9; the values 0, 1, 6 and 9 each have two names.
/// </summary>
internal enum PixelFormat2
{
	Option0 = 0,
	Option1 = 0,
	Option2 = 1,
	Option3 = 1,
	Option4 = 2,
	Option5 = 3,
	Option6 = 4,
	Option7 = 5,
	Option8 = 6,
	Option9 = 6,
	Option10 = 7,
	Option11 = 8,
	Option12 = 9,
	Option13 = 9
}
