/*
 * Slides a template-sized window along one line's runs and yields a type-0 candidate wherever the
 * window's implied module is within MaxModule and the run before the window is at least Tolerance
 * modules wide. The shape of the runs inside the window is not checked.
 */
using System.Collections.Generic;

internal class LooseFinder : SegmentFinder
{
    public LooseFinder(LineDetector detector, int[] template)
        : base(detector, template)
    {
    }

    public LooseFinder(int[] template)
        : base(template)
    {
    }

    public override System.Collections.Generic.IEnumerable<Candidate3> Enumerate(ScanLine line)
    {
        int[] positions = line.Starts;
        int[] widths = line.Lengths;
        int count = line.Count;
        int length = this.Template.Length;
        int offset = 0;
        // For an even-length template the window index covers one run fewer and end is read one
        // run further on, so the span still covers Template.Length runs.
        if (this.Template.Length % 2 == 0)
        {
            length--;
            offset = 1;
        }
        int index = length;
        // Stopping 5 runs short of Count keeps positions[index + 1 + offset] in range.
        while (index < count - 5)
        {
            int quietIndex = index - length;
            int firstIndex = quietIndex + 1;
            int quiet = widths[quietIndex];
            int begin = positions[firstIndex];
            int end = positions[index + 1 + offset];
            int span = end - begin;
            // A span of 44 pixels over a template sum of 11 gives a module of 4.
            float module = 1f * span / this.TemplateSum;
            if (!(module > this.MaxModule) && quiet >= this.Tolerance * module)
            {
                Candidate2 match = new Candidate2(0, 0f, 0f, module);
                Candidate3 item = new Candidate3(match, begin, end, line.Row);
                yield return item;
            }
            index += 2;
        }
    }
}
