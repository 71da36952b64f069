/// <summary>
/// Border style of an annotation (the S entry of its border style dictionary); Solid is the
/// default and what an unknown name reads as.
/// </summary>
internal enum BorderStyleKind
{
	Solid,
	Dashed,
	Beveled,
	Inset,
	Underline
}
