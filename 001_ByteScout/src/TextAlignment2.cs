internal enum TextAlignment2
{
	/// <summary>
	/// Left is 0, the value of an unset field.
	/// </summary>
	Left,
	Center,
	Right,
	Justify
}
