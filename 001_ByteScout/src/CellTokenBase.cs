/*
 * Abstract single-cell counterpart of the range token base: a row, a column, a relative flag for
 * each, and constructors forwarding to BaseRecord.
 */
using System.Security.Permissions;

internal abstract class CellTokenBase : BaseRecord
{
  public abstract uint Row { get; set; }

  public abstract uint Column { get; set; }

  public abstract bool RowRelative { get; set; }

  public abstract bool ColumnRelative { get; set; }

  internal CellTokenBase(byte[] data, ushort offset)
    : base(data, offset)
  {
  }

  internal CellTokenBase(byte kind)
    : base(kind)
  {
  }
}
