/// <summary>
/// How a search hit is matched against words (BlockLayout.MatchMode, from the text extractor's
/// mode): None takes the hit as found, Connected widens a hit inside a word to the whole word,
/// SingleWord skips hits that are only part of a word.
/// </summary>
internal enum ConnectivityMode
{
	None,
	Connected,
	SingleWord
}
