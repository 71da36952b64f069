/// <summary>
/// The worksheet's interface (like the *Base interfaces of the other spreadsheet classes); its
/// members are called on Worksheet itself, so it declares none.
/// </summary>
internal interface IWorksheet
{
}
