/// <summary>
/// Turns the module grid read by a ContourScanner into the symbol's text, with a confidence for
/// the read.
/// </summary>
internal interface Decoder
{
	string Decode(bool[][] array, out float confidence);
}
