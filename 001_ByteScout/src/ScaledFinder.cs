/*
 * Walks one line's runs and treats each even-stepped run as a trailing quiet zone, with the
 * template-length runs before it as the pattern. A candidate is yielded when the quiet run is wide
 * enough for the module implied by that pattern and its widths pass
 * DecoderBase.PatternMatchVariance. Modules below 1.6 pixels get a larger correlation value and a
 * higher threshold. Only odd-length templates are accepted, so the pattern window needs no
 * even-length adjustment.
 */
using System.Collections.Generic;

internal class ScaledFinder : SegmentFinder
{
    public ScaledFinder(LineDetector detector, int[] template)
        : base(detector, template)
    {
        // Any even-length template throws, so Enumerate can treat the window as exactly
        // Template.Length runs ending just before the quiet run.
        if (template.Length % 2 == 0)
        {
            throw new System.Exception(ResourceStrings.DecodeString("丸㭹䉻命天卿夹娻圽戹吻嵽䩹㭻䉽伻値香夽嘹䉻", 58166));
        }
    }

    public override System.Collections.Generic.IEnumerable<Candidate3> Enumerate(ScanLine line)
    {
        int[] positions = line.Starts;
        int[] widths = line.Lengths;
        int count = line.Count;
        int length = this.Template.Length;
        // Starting length + 7 runs in keeps firstIndex = index - length at 7 or more.
        int index = length + 7;
        while (index < count)
        {
            int quiet = widths[index];
            // A cheap test against Tolerance in pixels comes before the module-scaled test below.
            if (!(quiet < this.Tolerance))
            {
                int firstIndex = index - length;
                int begin = positions[firstIndex];
                int end = positions[index];
                // The span runs from the first pattern run's start to the quiet run's start, so it
                // covers exactly the template runs.
                int span = end - begin;
                float module = 1f * span / this.TemplateSum;
                if (!(module > this.MaxModule) && quiet >= this.Tolerance * module)
                {
                    for (int i = 0; i < this.Scratch.Length; i++)
                    {
                        this.Scratch[i] = widths[firstIndex + i];
                    }
                    float correlation = this.MinCorrelation;
                    float threshold = this.SecondaryThreshold;
                    // Small modules scale the correlation by 1.5 and the threshold by 1.3, so a
                    // threshold of 0.5 becomes 0.65.
                    if (module < 1.6f)
                    {
                        correlation *= 1.5f;
                        threshold *= 1.3f;
                    }
                    if (DecoderBase.PatternMatchVariance(this.Scratch, this.Template, correlation) < threshold)
                    {
                        // Type code 1 sets these candidates apart from the type-0 ones of the
                        // other template finders.
                        Candidate2 match = new Candidate2(1, 0f, 0f, module);
                        Candidate3 item = new Candidate3(match, begin, end, line.Row);
                        yield return item;
                    }
                }
            }
            index += 2;
        }
    }
}
