/// <summary>
/// Positive is 1, Negative -1 and Zero 0; default(Sign2) is Zero.
/// </summary>
internal enum Sign2
{
	Positive = 1,
	Negative = -1,
	Zero = 0
}
