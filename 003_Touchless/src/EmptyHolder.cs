/// <summary>
/// Declares a class with no members, so instances hold no state.
/// </summary>
class EmptyHolder
{
}
