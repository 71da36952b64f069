/// <summary>
/// Disabled is 0 and Enabled is 1; default(Toggle) is Disabled.
/// </summary>
internal enum Toggle
{
	Disabled,
	Enabled
}
