/// <summary>
/// Holds a text with two byte codes and an optional Hook. Constructors without codes set both codes
/// to 0, and constructors given one code copy it into both. Constructors without a hook leave
/// Format null. ToString returns only Text.
/// </summary>
internal struct Token4
{
	public Token4(string text, byte firstCode, byte secondCode, Hook format)
	{
		this.Text = text;
		this.FirstCode = firstCode;
		this.SecondCode = secondCode;
		this.Format = format;
	}
	public Token4(string text, byte firstCode, byte secondCode)
	{
		this.Text = text;
		this.FirstCode = firstCode;
		this.SecondCode = secondCode;
		this.Format = null;
	}
	public Token4(string text, byte firstCode, Hook format) : this(text, firstCode, firstCode, format)
	{
	}
	public Token4(string text, byte firstCode) : this(text, firstCode, firstCode)
	{
	}
	public Token4(string text, Hook format) : this(text, 0, 0, format)
	{
	}
	public Token4(string text) : this(text, 0, 0)
	{
	}
	public override string ToString()
	{
		return this.Text;
	}
	public string Text;
	public byte FirstCode;
	public byte SecondCode;
	public Hook Format;
}
