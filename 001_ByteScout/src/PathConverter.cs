/*
 * Turns a text segment's path operators into two GDI+ paths. BuildPath rotates the segment's start
 * matrix and stores it back into the segment, derives an origin from the bounds and the rotation,
 * and hands the segment text to AppendOperators. AppendOperators reads the text line by line and
 * maps each point through the matrix into flipped, scaled device space. It adds lines and Bezier
 * curves to a fill path and an outline path. Some subpaths reach the fill path twice, through a
 * replay of their recorded lines, but replayed segments never reach the outline path.
 */
using System;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;

internal class PathConverter
{
    /// <summary>
    /// segment is passed by ref because its StartMatrix is replaced by the rotated matrix, and the
    /// caller sees that change. The bounds give the width and height handed to Rotate, and their
    /// min corner becomes the origin subtracted from every point.
    /// </summary>
    public static ShadingPaths BuildPath(ref TextSegment segment, double minX, double maxX, double minY, double maxY, double scaleX, double scaleY, double height, int rotation, double yOffset)
    {
        Matrix2 matrix = segment.StartMatrix.Rotate(maxX - minX, maxY - minY, rotation);
        segment.StartMatrix = matrix;
        AffineMatrix transform = new AffineMatrix(segment.StartMatrix[0, 0], segment.StartMatrix[0, 1], segment.StartMatrix[1, 0], segment.StartMatrix[1, 1], segment.StartMatrix[2, 0], segment.StartMatrix[2, 1]);
        // The origin swaps its axes with the rotation. At 0 degrees originX = minX and originY =
        // minY. At 90 degrees the sine is 1 and the cosine about 0, so originX ≈ minY and originY
        // ≈ minX. Other angles blend the two, weighted by the absolute sine and cosine.
        double originY = Math.Abs(Math.Cos(PdfUtil.ToRadians(rotation))) * minY + Math.Abs(Math.Sin(PdfUtil.ToRadians(rotation))) * minX;
        double originX = Math.Abs(Math.Sin(PdfUtil.ToRadians(rotation))) * minY + Math.Abs(Math.Cos(PdfUtil.ToRadians(rotation))) * minX;
        // Both the current point and the subpath start begin at (0,0), and that value is used if a
        // segment comes before any m.
        PointD currentPoint = new PointD(0.0, 0.0);
        PointD startPoint = new PointD(0.0, 0.0);
        StringReader stringReader = new StringReader(segment.Text);
        GraphicsPath outlinePath = new GraphicsPath();
        GraphicsPath fillPath = new GraphicsPath();
        // The top-level call is not a replay and starts with no segments, so the first m never
        // triggers a replay.
        AppendOperators(ref segment, ref outlinePath, ref fillPath, false, ref stringReader, transform, currentPoint, startPoint, false, yOffset, originX, originY, scaleX, scaleY, height);
        stringReader.Dispose();
        // Ownership of both paths passes to the returned ShadingPaths; only the reader is disposed
        // here.
        return new ShadingPaths(fillPath, outlinePath);
    }

    /// <summary>
    /// Handles one operator per line and chooses the branch by the line's ending letter. Blank
    /// lines, and lines that match none of m, v, y, c, l or h, are skipped. When isReplay is true
    /// the call re-reads a recorded subpath and adds segments to fillPath only, though figure
    /// starts and closes still reach both paths. hasSegments is a by-value bool, so a replay does
    /// not change the caller's flag.
    /// </summary>
    private static void AppendOperators(ref TextSegment segment, ref GraphicsPath outlinePath, ref GraphicsPath fillPath, bool isReplay, ref StringReader reader, AffineMatrix transform, PointD current, PointD subpathStart, bool hasSegments, double yOffset, double originX, double originY, double scaleX, double scaleY, double height)
    {
        string text = "";
        // Collects the raw lines of the current subpath so they can be replayed when the next m
        // arrives. That means the m and each drawn segment, but not h.
        StringBuilder subpath = new StringBuilder();
        while (true)
        {
            string line = reader.ReadLine();
            text = line;
            if (text == null)
            {
                break;
            }
            if (text.Trim() == "")
            {
                continue;
            }
            // Operands are read from the end of the space-split line, and the last token is the
            // operator itself. For example "10 20 m" gives x = 10 and y = 20. A line with fewer
            // than three tokens is skipped.
            if (PdfUtil.EndsWithText(text, "m"))
            {
                string[] array = text.Split(new char[]
                {
                    ' '
                });
                if (array.Length < 3)
                {
                    continue;
                }
                double x = PdfUtil.ParseFloat(array[array.Length - 3]);
                double y = PdfUtil.ParseFloat(array[array.Length - 2]);
                PointD[] points = new PointD[]
                {
                    new PointD(x, y)
                };
                transform.TransformPoints(points);
                // Every point goes through the same mapping: transform, subtract the origin, flip
                // Y against height, add yOffset, then scale. For example, a transformed point (50,
                // 30) with origin (10, 10), height 100, yOffset 0 and both scales 2 becomes ((50 −
                // 10)·2, (100 − 20)·2) = (80, 160).
                points[0] = new PointD((points[0].X - originX) * scaleX, (height - (points[0].Y - originY) + yOffset) * scaleY);
                // hasSegments is true only when the previous subpath drew at least one segment and
                // was not closed by h, because h clears the flag.
                if (hasSegments)
                {
                    // Replay runs only when the dash pattern is absent or a single zero, and only
                    // from a call that is not itself a replay, so replays never nest. It adds the
                    // previous subpath's segments to fillPath a second time. A subpath at the end
                    // of the text has no following m, so it is added once.
                    if (!isReplay && (segment.Scheme.DashPattern == null || segment.Scheme.DashPattern.Length == 1 && segment.Scheme.DashPattern[0] == 0f))
                    {
                        StringReader stringReader = new StringReader(subpath.ToString());
                        AppendOperators(ref segment, ref outlinePath, ref fillPath, true, ref stringReader, transform, current, subpathStart, true, yOffset, originX, originY, scaleX, scaleY, height);
                        stringReader.Close();
                    }
                    // Starting new figures on both paths keeps the next subpath from joining the
                    // previous one.
                    fillPath.StartFigure();
                    outlinePath.StartFigure();
                }
                // The builder restarts with this m line, so a later replay begins from the right
                // point.
                subpath = new StringBuilder(text + "\r\n");
                hasSegments = false;
                current = points[0];
                // subpathStart is kept for h, which draws the closing line back to it.
                subpathStart = new PointD(current.X * 1.0, current.Y * 1.0);
            }
            else if (PdfUtil.EndsWithText(text, "v"))
            {
                // For v, the first control point is the current point, so the Bezier is (current,
                // current, control, end). The operands x2 y2 x3 y3 are read from the fifth to the
                // second token from the end. The flag is set before the length check, so a short v
                // line still counts as a segment.
                hasSegments = true;
                string[] array = text.Split(new char[]
                {
                    ' '
                });
                if (array.Length < 4)
                {
                    continue;
                }
                double endX = PdfUtil.ParseFloat(array[array.Length - 3]);
                double endY = PdfUtil.ParseFloat(array[array.Length - 2]);
                double controlX = PdfUtil.ParseFloat(array[array.Length - 5]);
                double controlY = PdfUtil.ParseFloat(array[array.Length - 4]);
                PointD[] points = new PointD[]
                {
                    new PointD(endX, endY)
                };
                transform.TransformPoints(points);
                PointD endPoint = new PointD((points[0].X - originX) * scaleX, (height - (points[0].Y - originY) + yOffset) * scaleY);
                points = new PointD[]
                {
                    new PointD(controlX, controlY)
                };
                transform.TransformPoints(points);
                PointD controlPoint = new PointD((points[0].X - originX) * scaleX, (height - (points[0].Y - originY) + yOffset) * scaleY);
                // During replay only fillPath receives the curve, and the line is not recorded a
                // second time.
                if (!isReplay)
                {
                    outlinePath.AddBezier(current.ToPointF(), current.ToPointF(), controlPoint.ToPointF(), endPoint.ToPointF());
                    subpath.Append(text + "\r\n");
                }
                fillPath.AddBezier(current.ToPointF(), current.ToPointF(), controlPoint.ToPointF(), endPoint.ToPointF());
                current = endPoint;
            }
            else if (PdfUtil.EndsWithText(text, "y"))
            {
                // For y, the second control point is the end point, which gives the Bezier
                // (current, control, end, end).
                hasSegments = true;
                string[] array = text.Split(new char[]
                {
                    ' '
                });
                double endX = PdfUtil.ParseFloat(array[array.Length - 3]);
                double endY = PdfUtil.ParseFloat(array[array.Length - 2]);
                double controlX = PdfUtil.ParseFloat(array[array.Length - 5]);
                double controlY = PdfUtil.ParseFloat(array[array.Length - 4]);
                PointD[] points = new PointD[]
                {
                    new PointD(endX, endY)
                };
                transform.TransformPoints(points);
                PointD endPoint = new PointD((points[0].X - originX) * scaleX, (height - (points[0].Y - originY) + yOffset) * scaleY);
                points = new PointD[]
                {
                    new PointD(controlX, controlY)
                };
                transform.TransformPoints(points);
                PointD controlPoint = new PointD((points[0].X - originX) * scaleX, (height - (points[0].Y - originY) + yOffset) * scaleY);
                if (!isReplay)
                {
                    outlinePath.AddBezier(current.ToPointF(), controlPoint.ToPointF(), endPoint.ToPointF(), endPoint.ToPointF());
                    subpath.Append(text + "\r\n");
                }
                fillPath.AddBezier(current.ToPointF(), controlPoint.ToPointF(), endPoint.ToPointF(), endPoint.ToPointF());
                current = endPoint;
            }
            else if (PdfUtil.EndsWithText(text, "c"))
            {
                string[] array = text.Split(new char[]
                {
                    ' '
                });
                // c needs six operands plus the operator, and shorter lines are skipped before
                // hasSegments is set. The tokens x1 y1 x2 y2 x3 y3 become control1, control2 and
                // end.
                if (array.Length < 7)
                {
                    continue;
                }
                hasSegments = true;
                double endX = PdfUtil.ParseFloat(array[array.Length - 3]);
                double endY = PdfUtil.ParseFloat(array[array.Length - 2]);
                double control2X = PdfUtil.ParseFloat(array[array.Length - 5]);
                double control2Y = PdfUtil.ParseFloat(array[array.Length - 4]);
                double control1X = PdfUtil.ParseFloat(array[array.Length - 7]);
                double control1Y = PdfUtil.ParseFloat(array[array.Length - 6]);
                PointD[] points = new PointD[]
                {
                    new PointD(endX, endY)
                };
                transform.TransformPoints(points);
                PointD endPoint = new PointD((points[0].X - originX) * scaleX, (height - (points[0].Y - originY) + yOffset) * scaleY);
                points = new PointD[]
                {
                    new PointD(control1X, control1Y)
                };
                transform.TransformPoints(points);
                PointD controlPoint1 = new PointD((points[0].X - originX) * scaleX, (height - (points[0].Y - originY) + yOffset) * scaleY);
                points = new PointD[]
                {
                    new PointD(control2X, control2Y)
                };
                transform.TransformPoints(points);
                PointD controlPoint2 = new PointD((points[0].X - originX) * scaleX, (height - (points[0].Y - originY) + yOffset) * scaleY);
                if (!isReplay)
                {
                    outlinePath.AddBezier(current.ToPointF(), controlPoint1.ToPointF(), controlPoint2.ToPointF(), endPoint.ToPointF());
                    subpath.Append(text + "\r\n");
                }
                fillPath.AddBezier(current.ToPointF(), controlPoint1.ToPointF(), controlPoint2.ToPointF(), endPoint.ToPointF());
                current = endPoint;
            }
            else if (PdfUtil.EndsWithText(text, "l"))
            {
                string[] array = text.Split(new char[]
                {
                    ' '
                });
                double endX = PdfUtil.ParseFloat(array[array.Length - 3]);
                double endY = PdfUtil.ParseFloat(array[array.Length - 2]);
                PointD[] points = new PointD[]
                {
                    new PointD(endX, endY)
                };
                transform.TransformPoints(points);
                PointD endPoint = new PointD((points[0].X - originX) * scaleX, (height - (points[0].Y - originY) + yOffset) * scaleY);
                hasSegments = true;
                // A zero-length line with a nonzero Cap is drawn as two tiny lines
                // offset about 0.005 up and down. This gives the fill something to show where a
                // point alone would vanish. Such lines are neither added to the outline nor
                // recorded for replay.
                if (current.X == endPoint.X && current.Y == endPoint.Y && segment.Scheme.Cap != 0)
                {
                    // The shifted copy starts 0.005 below the point and then moves to 0.005 above
                    // it. The StartFigure between the two calls keeps the tiny lines as separate
                    // figures. The equality test uses the exact mapped coordinates.
                    PointD shifted = new PointD(current.X, current.Y);
                    shifted.Y -= 0.0049999998882412910;
                    fillPath.AddLine(shifted.ToPointF(), endPoint.ToPointF());
                    fillPath.StartFigure();
                    shifted.Y += 0.0099999997764825820;
                    fillPath.AddLine(shifted.ToPointF(), endPoint.ToPointF());
                }
                else
                {
                    if (!isReplay)
                    {
                        outlinePath.AddLine(current.ToPointF(), endPoint.ToPointF());
                        subpath.Append(text + "\r\n");
                    }
                    fillPath.AddLine(current.ToPointF(), endPoint.ToPointF());
                }
                // current moves to the end point in both branches, so the next segment starts
                // there.
                current = endPoint;
            }
            else if (PdfUtil.EndsWithText(text, "h"))
            {
                // h adds a closing line only if the subpath drew something and did not already end
                // exactly at its start.
                if (hasSegments && (current.X != subpathStart.X || current.Y != subpathStart.Y))
                {
                    if (!isReplay)
                    {
                        outlinePath.AddLine(current.ToPointF(), subpathStart.ToPointF());
                    }
                    fillPath.AddLine(current.ToPointF(), subpathStart.ToPointF());
                    current.X = subpathStart.X * 1.0;
                    current.Y = subpathStart.Y * 1.0;
                }
                // Both figures are closed even in replay, and even when nothing was drawn.
                fillPath.CloseFigure();
                outlinePath.CloseFigure();
                // Clearing the flag means a following m does not replay a subpath that h has
                // already closed.
                hasSegments = false;
            }
        }
    }
}
