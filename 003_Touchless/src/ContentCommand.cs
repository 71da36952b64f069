/// <summary>
/// One parsed command or token: its kind, fixed by its type, and its text.
/// </summary>
internal interface ContentCommand
{
	EntryKind Type { get; }

	string Text { get; set; }
}
