/// <summary>
/// Raised by an OptionCollection when an item is added.
/// </summary>
internal delegate void ItemAddedHandler(object sender, ItemEventArgs e);
