/// <summary>
/// Holds an OutlineStyle made on first read; assigning null makes the next read create a new one.
/// </summary>
internal class OptionsHolder
{
	private OutlineStyle options;

	public OutlineStyle Options
	{
		get
		{
			if (this.options == null)
			{
				this.options = new OutlineStyle();
			}
			return this.options;
		}
		set
		{
			this.options = value;
		}
	}
}
