/// <summary>
/// Abstract base for range tokens that declares first and last row and column numbers with a
/// relative flag for each. Its constructors forward either a buffer and offset or a kind byte to
/// BaseRecord.
/// </summary>
internal abstract class AreaTokenBase : BaseRecord
{
  public abstract uint RowFirst { get; set; }

  public abstract uint RowLast { get; set; }

  public abstract uint ColumnFirst { get; set; }

  public abstract uint ColumnLast { get; set; }

  public abstract bool RowFirstRelative { get; set; }

  public abstract bool RowLastRelative { get; set; }

  public abstract bool ColumnFirstRelative { get; set; }

  public abstract bool ColumnLastRelative { get; set; }

  internal AreaTokenBase(byte[] data, ushort offset)
    : base(data, offset)
  {
  }

  internal AreaTokenBase(byte kind)
    : base(kind)
  {
  }
}
