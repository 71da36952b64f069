/*
 * Pairs a text segment with the cell box it is drawn into and the box it came from, and keeps an
 * Index that starts at -1.
 */
using System;

internal class CellRenderItem
{
    public TextSegment Segment;

    public BoundingBox RenderingCell;

    public BoundingBox SourceBox;

    public override string ToString()
    {
        // A null Segment gives an empty prefix, so the text then starts with the comma.
        return ((Segment != null) ? Segment.ToString() : "") + ", RenderingCell: " + RenderingCell.ToString();
    }

    public int Index = -1;

    public CellRenderItem(TextSegment segment, BoundingBox renderingCell, BoundingBox sourceBox)
    {
        SourceBox = sourceBox;
        RenderingCell = renderingCell;
        Segment = segment.Duplicate();
        Index = -1;
    }
}
