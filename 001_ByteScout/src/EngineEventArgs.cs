/*
 * Event arguments that pair a ScanResult with a page index and carry a Cancel flag that handlers
 * may set and the raiser reads.
 */
using System;

internal class EngineEventArgs : EventArgs
{
  private ScanResult engine;
  private bool cancel;
  internal int pageIndex;

  public EngineEventArgs(ScanResult engine, int pageIndex)
  {
    this.engine = engine;
    this.pageIndex = pageIndex;
  }

  public ScanResult Engine
  {
    get { return engine; }
  }

  public bool Cancel
  {
    get { return cancel; }
    set { cancel = value; }
  }

  public int PageIndex
  {
    get { return pageIndex; }
  }
}
