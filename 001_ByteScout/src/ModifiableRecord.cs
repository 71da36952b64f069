/// <summary>
/// Adds a settable flag, true by default, to BiffRecord; the data-taking constructors pass through
/// to the base constructor's bounds checks.
/// </summary>
internal class ModifiableRecord : BiffRecord
{
	internal ModifiableRecord()
	{
	}

	internal ModifiableRecord(byte[] data) : this(data, 0u)
	{
	}

	internal ModifiableRecord(byte[] data, uint start) : base(data, start)
	{
	}

	public bool IsModifiable
	{
		get
		{
			return this.isModifiable;
		}
		set
		{
			this.isModifiable = value;
		}
	}

	private bool isModifiable = true;
}
