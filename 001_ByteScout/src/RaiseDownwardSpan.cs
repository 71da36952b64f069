/// <summary>
/// Builds a DataValue from an index, bits and an encoding; offset is passed by ref, so the callee
/// can move it.
/// </summary>
internal delegate DataValue RecognizeCallback(int index, System.Collections.BitArray bits, System.Text.Encoding encoding, ref int offset);
