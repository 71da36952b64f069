/// <summary>
/// Declares four small enums; Lock's three members take the values 0 to 2.
/// </summary>
internal enum Lock
{
	Option0,
	Option1,
	Option2,
}

/// <summary>
/// Starts at 1, so default(Depth2), which is 0, names no member.
/// </summary>
internal enum Depth2
{
	Option1 = 1,
	Option2,
	Option3,
}

/// <summary>
/// Seventeen members valued 0 to 16.
/// </summary>
internal enum Glyph2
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
	Option9,
	Option10,
	Option11,
	Option12,
	Option13,
	Option14,
	Option15,
	Option16
}

/// <summary>
/// Skips 1 and 14; Option15 = 15 restarts the run, which ends with Option24 at 24.
/// </summary>
internal enum Lookup
{
	Option0,
	Option2 = 2,
	Option3,
	Option4,
	Option5,
	Option6,
	Option7,
	Option8,
	Option9,
	Option10,
	Option11,
	Option12,
	Option13,
	Option15 = 15,
	Option16,
	Option17,
	Option18,
	Option19,
	Option20,
	Option21,
	Option22,
	Option23,
	Option24
}
