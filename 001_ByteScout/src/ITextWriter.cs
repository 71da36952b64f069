/// <summary>
/// Serialize turns a jagged grid of bools into a string and returns a confidence through its out
/// parameter.
/// </summary>
internal interface ITextWriter
{
	string Serialize(bool[][] bits, out float confidence);
}
