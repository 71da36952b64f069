/// <summary>
/// GetItem and GetPage each return a BitRow by int index; Reset takes no arguments.
/// </summary>
internal interface IPageSource
{
	BitRow GetItem(int index);

	BitRow GetPage(int index);

	void Reset();
}
