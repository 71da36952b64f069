/// <summary>
/// The properties of a form field read from its /Ff flags (text, choice and button field
/// flags). Each member is a single bit, so members combine with bitwise OR; None is the empty set.
/// </summary>
[System.Flags]
internal enum ImageFlags2
{
	None = 0,
	Multiline = 1,
	Password = 2,
	FileSelect = 4,
	DoNotSpellCheck = 8,
	DoNotScroll = 0x10,
	Comb = 0x20,
	RichText = 0x40,
	Combo = 0x80,
	Edit = 0x100,
	Sort = 0x200,
	MultiSelect = 0x400,
	CommitOnSelChange = 0x800,
	NoToggleToOff = 0x1000,
	Radio = 0x2000,
	Pushbutton = 0x4000,
	RadiosInUnison = 0x8000
}
