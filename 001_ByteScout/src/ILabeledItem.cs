/// <summary>
/// Holds a read-write Label and a read-only Kind of type ItemKind.
/// </summary>
internal interface ILabeledItem
{
	string Label
	{
		get;
		set;
	}

	ItemKind Kind
	{
		get;
	}
}
