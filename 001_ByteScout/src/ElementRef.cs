/// <summary>
/// Holds three strings, set together by the constructor or one field at a time.
/// </summary>
internal struct ElementRef
{
	public string First;

	public string Second;

	public string Third;

	public ElementRef(string a, string b, string c)
	{
		First = a;
		Second = b;
		Third = c;
	}
}
