/// <summary>
/// Advance returns another IChainable, so callers can step from link to link and read each one's
/// GetItems array.
/// </summary>
internal interface IChainable
{
	IChainable Advance();

	object[] GetItems();
}
