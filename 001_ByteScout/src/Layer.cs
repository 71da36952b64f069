/// <summary>
/// The byte base type limits values to 0 through 255.
/// </summary>
internal enum Layer : byte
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
	Option9
}
