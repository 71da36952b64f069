/*
 * Text block with page bounds and a heuristic similarity score; Normalize caches a numeric flag
 * and a character set that Similarity reads, so call it on both blocks first.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using Bytescout.TableDetectorPT;

[DebuggerDisplay("Text = {" + nameof(Text) + "}")]
internal class TextBlock2
{
    [Marker]
    public RectangleF Bounds;

    public string Text;

    internal TextBlock2 Neighbor;

    internal float Confidence;

    private bool hasNumeric;

    private HashSet<char> letters;

    public float Left
    {
        get { return Bounds.X; }
    }

    public float Top
    {
        get { return Bounds.Y; }
    }

    public float Width
    {
        get { return Bounds.Width; }
    }

    public float Height
    {
        get { return Bounds.Height; }
    }

    public void Normalize()
    {
        var txt = Text;

        txt = Regex.Replace(txt, @"\'s", "'s");

        txt = Regex.Replace(txt, @"(?i)(?<=\d);(?=\d)", ",");

        // Keeps only digits, '.', 'e' or 'E', spaces and '-'.
        txt = Regex.Replace(txt, @"(?i)[^\d\.e -]", "");

        txt = Regex.Replace(txt, @"(?i)(?<=\d)o", "0");

        // Each number in exponent form collapses to a single '*'.
        txt = Regex.Replace(txt, @"(?i)[-+]?\d*\.?\d+E[-+]?\d+", "*");

        var numCount = txt.ToCharArray().Count(c => c == '1');

        // Set when the filtered text has at least one '1' and at most three other characters.
        this.hasNumeric = numCount > 0 && numCount >= txt.Length - 3;

        this.letters = new HashSet<char>(txt);
    }

    /// <summary>
    /// Sum of: 1 for lengths within 2, 1 if both are numeric, the Jaccard ratio of the character
    /// sets, 4 if left, right or centre positions align, a vertical-gap term, and 3 for equal
    /// heights.
    /// </summary>
    public float Similarity(TextBlock2 segment)
    {
        float firstC = 0;

        int diff = Math.Abs(Text.Length - segment.Text.Length);

        if (diff <= 2)
            firstC++;

        if (this.hasNumeric && segment.hasNumeric)
            firstC++;

        int matchesCount = 0;

        foreach (var letter in this.letters)
        {
            if (segment.letters.Contains(letter))
                matchesCount++;
        }

        float jaccard = (matchesCount * 1f) / (this.letters.Count + segment.letters.Count - matchesCount);

        firstC += jaccard * 1f;

        bool l2 = Math.Abs(this.Bounds.Right - segment.Bounds.Right) <= 0.5f;
        bool l1 = Math.Abs(this.Bounds.Left - segment.Bounds.Left) <= 0.5f;
        bool l0 = Math.Abs(this.Bounds.Left + this.Bounds.Right - (segment.Bounds.Left + segment.Bounds.Right)) <=
                  1.5f;

        if (l0 || l1 || l2)
        {
            firstC += 4;
        }

        var distanceTB = Math.Min(Math.Abs(this.Bounds.Top - segment.Bounds.Bottom),
            Math.Abs(this.Bounds.Bottom - segment.Bounds.Top));

        var minHeight = Math.Min(this.Bounds.Height, segment.Bounds.Height);

        // The gap is the nearer of top-to-bottom and bottom-to-top. Heights 10 and a gap of 4 add
        // 2 * 6 / 10 = 1.2; a gap of 20 instead halves the score so far, before the height bonus.
        if (distanceTB < minHeight)
        {
            firstC += 2 * ((minHeight - distanceTB)/minHeight);
        }
        else
            firstC *= minHeight/distanceTB;

        if (Math.Abs(Bounds.Height - segment.Bounds.Height) < .1f)
        {
            firstC += 3;
        }

        return firstC;
    }
}
