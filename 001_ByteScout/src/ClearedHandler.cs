/// <summary>
/// Raised by an OptionCollection when its items change.
/// </summary>
internal delegate void ClearedHandler(object sender);
