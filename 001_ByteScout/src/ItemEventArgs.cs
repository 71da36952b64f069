using System;

/// <summary>
/// The text of an item added to an OptionCollection.
/// </summary>
internal class ItemEventArgs : EventArgs
{
	private readonly string value;

	public string Value
	{
		get
		{
			return this.value;
		}
	}

	public ItemEventArgs(string value)
	{
		this.value = value;
	}
}
