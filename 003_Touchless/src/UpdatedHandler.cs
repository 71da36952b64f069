/// <summary>
/// Raised by BorderSettings after one of its values was stored.
/// </summary>
internal delegate void UpdatedHandler(object sender);
