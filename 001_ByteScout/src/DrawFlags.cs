/// <summary>
/// Option1Alias has the same value, 1, as Option1, so ToString of 1 may give either name.
/// </summary>
internal enum DrawFlags
{
	Option0,
	Option1,
	Option2,
	Option4 = 4,
	Option8 = 8,
	Option1Alias = 1
}
