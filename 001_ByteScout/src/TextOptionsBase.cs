/// <summary>
/// Base of TextOptions; the options are TextOptions' own properties, so the base adds no members.
/// </summary>
internal abstract class TextOptionsBase
{
}
