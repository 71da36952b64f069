/// <summary>
/// Option9 is set to 9 explicitly, which matches its implicit position.
/// </summary>
internal enum Step
{
	Option0,
	Option1,
	Option2,
	Option3,
	Option4,
	Option5,
	Option6,
	Option7,
	Option8,
	Option9 = 9
}
