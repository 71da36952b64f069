/// <summary>
/// A ShapeBase whose constructor only sets bksv to ErrorLevel.bksz.
/// </summary>
internal class DefaultShape : ShapeBase
{
    public DefaultShape()
    {
        bksv = ErrorLevel.bksz;
    }

}
