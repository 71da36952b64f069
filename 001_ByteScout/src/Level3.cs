/// <summary>
/// Standard is 0 and RsaFull 1, then RsaAes jumps to 24.
/// </summary>
internal enum Level3
{
	Standard,
	RsaFull,
	RsaAes = 24
}
