/// <summary>
/// Kind of a decoded piece of symbol data (see Value): text, bytes, numbers, an encoded run, or
/// one of the marker tokens, which all share Symbol.
/// </summary>
internal enum ValueKind
{
	Text,
	Bytes,
	Numbers,
	Encoded,
	Symbol
}
