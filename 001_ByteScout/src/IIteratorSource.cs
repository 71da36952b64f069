/// <summary>
/// A disposable source whose GetIterator returns a Token.
/// </summary>
internal interface IIteratorSource : System.IDisposable
{
	Token GetIterator();
}
