/// <summary>
/// Eight members valued 1 to 8; default(Quality) is 0, which names no member.
/// </summary>
internal enum Quality
{
	Option1 = 1,
	Option2,
	Option3,
	Option4,
	Option5,
	Option6,
	Option7,
	Option8
}
