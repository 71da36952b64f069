/// <summary>
/// Values 1950 to 1952, with Status1951 implicit; default 0 names no member.
/// </summary>
internal enum StatusCode
{
	Status1950 = 1950,
	Status1951,
	Status1952 = 1952
}
