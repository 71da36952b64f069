/// <summary>
/// What an entry of a layer order list is (see Element.Kind): a nested list, a text label or a
/// layer object.
/// </summary>
internal enum ElementKind
{
	Array,
	String,
	Object
}
