/*
 * Holds the fill and outline paths from BuildPath, and Dispose disposes both. ClearPaths only
 * drops the references, so a later Dispose frees nothing and whoever took the paths must dispose
 * them.
 */
using System;
using System.Drawing.Drawing2D;

internal class ShadingPaths : IDisposable
{
    public GraphicsPath FillPath;

    public GraphicsPath OutlinePath;

    public ShadingPaths(GraphicsPath fillPath, GraphicsPath outlinePath)
    {
        FillPath = fillPath;
        OutlinePath = outlinePath;
    }

    public void ClearPaths()
    {
        FillPath = null;
        OutlinePath = null;
    }

    public void Dispose()
    {
        if (FillPath != null)
        {
            FillPath.Dispose();
        }
        if (OutlinePath != null)
        {
            OutlinePath.Dispose();
        }
    }
}
