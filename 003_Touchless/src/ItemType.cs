/// <summary>
/// Kind of a calculator stack item; each Operand subclass sets its kind in its constructor.
/// Constant marks a numeric count operand read by the stack commands.
/// </summary>
enum ItemType
{
    Number,
    Boolean,
    Script,
    Symbol,
    Constant
}
