// Kind of a decoded DataValue. The first commit held this enum with anonymous member names only;
// the names are the ones its callers use, in the order the value classes stand in their file.
internal enum Band
{
	Text,
	Binary,
	IntArray,
	EncodedText,
	Operator
}
