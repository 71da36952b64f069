/// <summary>
/// Four members valued 0 to 3; default(Backend) is Interleaved2of5.
/// </summary>
internal enum Backend
{
	Interleaved2of5,
	FirstVariant,
	SecondVariant,
	ChinaPost
}
