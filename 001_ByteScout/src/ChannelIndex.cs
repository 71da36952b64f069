/// <summary>
/// Four indices valued 0 to 3, each matching the digit in its name.
/// </summary>
internal enum ChannelIndex
{
	Channel0,
	Channel1,
	Channel2,
	Channel3
}
