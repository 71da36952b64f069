/// <summary>
/// The one attribute of a sheet element that ValueSerializer reads after the rows of an OpenXML
/// worksheet and writes back as read (Worksheet.Comments).
/// </summary>
internal class ValueContent
{
	private string value;

	public ValueContent(string value)
	{
		this.value = value;
	}

	public string Value
	{
		get { return value; }
		set { this.value = value; }
	}
}
