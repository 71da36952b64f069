/// <summary>
/// Base for the finders that scan a ScanLine's run widths for a template. It holds a tolerance, a
/// module limit and two match thresholds, copied from a LineDetector or set to fixed defaults. It
/// also holds the template's sum, which subclasses divide a pixel span by to get the module, and a
/// scratch buffer of template length that they fill with the widths under test.
/// </summary>
internal abstract class SegmentFinder
{
    protected float MaxModule;

    protected float Tolerance;

    protected float MinCorrelation;

    protected float SecondaryThreshold;

    protected int[] Template;

    protected int[] Scratch;

    protected float TemplateSum;

    public SegmentFinder(LineDetector detector, int[] template)
    {
        Tolerance = detector.Tolerance;
        // The detector's ScaleFactor becomes the largest module, in pixels, that a candidate may
        // have.
        MaxModule = detector.ScaleFactor;
        MinCorrelation = detector.MinCorrelation;
        SecondaryThreshold = detector.SecondaryThreshold;
        Template = template;
        TemplateSum = ArrayUtils.SumValues(template);
        // Quiet-zone tests multiply by Tolerance, so a zero or negative value would let any run
        // pass as a quiet zone.
        if (Tolerance <= 0f)
        {
            throw new System.Exception(ResourceStrings.DecodeString("塼摯旰樲抴摶敘浦扼晆攲戸戸戰戴栂", 63367));
        }
        // Every Enumerate call on one instance shares this buffer.
        Scratch = new int[template.Length];
    }

    public SegmentFinder(int[] template)
    {
        // Defaults used without a detector: tolerance 5, module limit 200, correlation 0.85,
        // threshold 0.55.
        Tolerance = 5f;
        MaxModule = 200f;
        MinCorrelation = 0.85f;
        SecondaryThreshold = 0.55f;
        Template = template;
        TemplateSum = ArrayUtils.SumValues(template);
        if (Tolerance <= 0f)
        {
            throw new System.Exception(ResourceStrings.DecodeString("桞摡朠樠抗摤敦浬扸晪攰戮戴戼戲栲", 61922));
        }
        Scratch = new int[template.Length];
    }

    public abstract System.Collections.Generic.IEnumerable<Candidate3> Enumerate(ScanLine line);
}
