internal struct ObjectRef
{
	public readonly int Index;
	public readonly int Offset;
	#region .ctor
	public ObjectRef(int index, int offset)
	{
		this.Index = index;
		this.Offset = offset;
	}
	#endregion
	#region Methods
	public override int GetHashCode()
	{
		// A hash of both fields; different refs can share a hash.
		return (this.Index << 5) ^ this.Offset;
	}
	#endregion
}
