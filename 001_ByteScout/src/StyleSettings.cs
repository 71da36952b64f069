/*
 * Holds eight layout and text values with fixed defaults and, given a second instance, emits a
 * content operator for each of four float values that differ. WriteDifferences treats this
 * instance as the current state and p as the new one, and writes p's value through Flush into the
 * stream in a fixed order: Left, Height, Width, then Top.
 */
using System;
using System.IO;

class StyleSettings : ICloneable
{
    private bool containsField;
    private float spacingBefore;
    private float spacingAfter;
    private float lineSpacing;
    private float scaling;
    TextAlignment2 alignment;
    VerticalAlignment2 lineSpacingRule;
    private float keepTogether;

    public bool Enabled
    {
        get { return this.containsField; }
        set { this.containsField = value; }
    }

    public float Scale
    {
        get { return keepTogether; }
        set { keepTogether = value; }
    }

    public float Left
    {
        get { return this.spacingBefore; }
        set { this.spacingBefore = value; }
    }

    public float Top
    {
        get { return this.spacingAfter; }
        set { this.spacingAfter = value; }
    }

    public float Width
    {
        get { return this.lineSpacing; }
        set { this.lineSpacing = value; }
    }

    public float Height
    {
        get { return this.scaling; }
        set { this.scaling = value; }
    }

    public TextAlignment2 Mode
    {
        get { return this.alignment; }
        set { this.alignment = value; }
    }

    public VerticalAlignment2 Border
    {
        get { return this.lineSpacingRule; }
        set { this.lineSpacingRule = value; }
    }


    /// <summary>
    /// Defaults are Width 100 and Scale 1.2, every other number 0, Left mode, Top border and
    /// Enabled off.
    /// </summary>
    public StyleSettings()
    {
        this.spacingBefore = 0;            
        this.spacingAfter = 0;
        this.lineSpacing = 100;
        this.scaling = 0;
        this.keepTogether = 1.2f;
        this.alignment = TextAlignment2.Left;

        this.lineSpacingRule = VerticalAlignment2.Top;

        this.containsField = false;
    }

    private static StyleSettings defaultObjParagraph;

    /// <summary>
    /// Created on first access and then shared, so changes made to the returned object are seen by
    /// every later caller.
    /// </summary>
    internal static StyleSettings Default
    {
        get 
        {
            if (defaultObjParagraph == null)
                defaultObjParagraph = new StyleSettings();

            return defaultObjParagraph; 
        }        
    }

    public Object Clone()
    {
        // Every field is a value type, so the copy is fully independent of the original.
        return this.MemberwiseClone();
    }

    internal void WriteDifferences(StyleSettings p, System.IO.MemoryStream stm, FileOptions settings)
    {
        if (!this.spacingBefore.Equals(p.spacingBefore))
            Flush(new SetCharacterSpacing(p.spacingBefore), stm);

        if (!this.scaling.Equals(p.scaling))
            Flush(new SetTextRise(p.scaling), stm);

        // Example: Width 100 here and 80 in p writes one SetHorizontalScaling(80), while equal
        // values write nothing.
        if (!this.lineSpacing.Equals(p.lineSpacing))
            Flush(new SetHorizontalScaling(p.lineSpacing), stm);

        if (!this.spacingAfter.Equals(p.spacingAfter))
            Flush(new SetWordSpacing(p.spacingAfter), stm);
    }

    void Flush(IContentOperator flow, MemoryStream stm)
    {
        flow.DecodeFromStream(stm);
    }

}
