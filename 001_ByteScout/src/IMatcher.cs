/// <summary>
/// Matches takes any object and returns a bool for it.
/// </summary>
internal interface IMatcher
{
	bool Matches(object value);
}
