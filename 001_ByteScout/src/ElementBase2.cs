/// <summary>
/// Abstract base whose only member is Clone from ICloneable.
/// </summary>
internal abstract class ElementBase2 : System.ICloneable
{
	public abstract object Clone();
}
