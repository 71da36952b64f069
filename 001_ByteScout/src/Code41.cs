/// <summary>
/// Values 41 through 44 are consecutive; Option44's explicit 44 matches its position.
/// </summary>
internal enum Code41
{
	Option41 = 41,
	Option42,
	Option43,
	Option44 = 44
}
