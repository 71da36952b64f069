/*
 * Small stateless geometry helpers for System.Drawing rectangles and lists of TextBlock2 items.
 * They give the center and corner points of a rectangle, the tallest block height, and the
 * rectangle that encloses all blocks. Each method stands alone, so they can be called in any
 * order.
 */
using System.Linq;
[Metadata]
internal static class GeometryHelpers {
    [Metadata]
    public static System.Drawing.PointF GetCenter(System.Drawing.RectangleF rect) {
        return new System.Drawing.PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
    }
    [Metadata]
    public static System.Drawing.PointF GetTopRight(System.Drawing.RectangleF rect) {
        return new System.Drawing.PointF(rect.Right, rect.Top);
    }
    [Metadata]
    public static System.Drawing.PointF GetBottomRight(System.Drawing.RectangleF rect) {
        return new System.Drawing.PointF(rect.Right, rect.Bottom);
    }
    [Metadata]
    public static float GetMaxHeight(System.Collections.Generic.List<TextBlock2> blocks) {
        if (blocks.Count == 0) {
            // An empty list yields 1 rather than 0; a non-empty list yields the largest
            // Bounds.Height.
            return 1f;
        }
        return Enumerable.Max<TextBlock2>(blocks, (TextBlock2 block) => block.Bounds.Height);
    }
    [Metadata]
    public static System.Drawing.RectangleF GetUnionBounds(System.Collections.Generic.List<TextBlock2> blocks) {
        if (blocks.Count == 0) {
            return default(System.Drawing.RectangleF);
        }
        // The union starts from the first block and then includes it again, which leaves the
        // result unchanged. An empty list returns an all-zero rectangle.
        System.Drawing.RectangleF rectangleF = blocks[0].Bounds;
        foreach (TextBlock2 current in blocks) {
            rectangleF = System.Drawing.RectangleF.Union(rectangleF, current.Bounds);
        }
        return rectangleF;
    }
}
