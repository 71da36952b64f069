/*
 * Holds one set of text rendering values (spacing, offsets, scale, rotation, two alignment values
 * and two flags) and writes changes between two sets into a stream. `Instance` gives one shared
 * set that is built on first use. A caller compares a previous set with a new one by calling
 * `WriteDifferences` on the previous set. For each of four values that changed, that call writes a
 * content operator into a `MemoryStream`.
 */
using System;

internal class RenderSettings : System.ICloneable {
    private static RenderSettings instance;
    private bool enabled;
    private float spacing;
    private float offsetX;
    private float offsetY;
    private float scale;
    private float rotation;
    private VerticalAlignment alignment;
    private HorizontalAlignment style;
    private bool flagged;

    public bool Enabled {
        get {
            return enabled;
        }

        set {
            enabled = value;
        }
    }

    public float Spacing {
        get {
            return spacing;
        }

        set {
            spacing = value;
        }
    }

    public float OffsetX {
        get {
            return offsetX;
        }

        set {
            offsetX = value;
        }
    }

    public float OffsetY {
        get {
            return offsetY;
        }

        set {
            offsetY = value;
        }
    }

    public float Scale {
        get {
            return scale;
        }

        set {
            scale = value;
        }
    }

    public float Rotation {
        get {
            return rotation;
        }

        set {
            rotation = value;
        }
    }

    public VerticalAlignment Alignment {
        get {
            return alignment;
        }

        set {
            alignment = value;
        }
    }

    public HorizontalAlignment Style {
        get {
            return style;
        }

        set {
            style = value;
        }
    }

    public bool Flagged {
        get {
            return flagged;
        }

        set {
            flagged = value;
        }
    }

    /// <summary>
    /// The first read builds a set with the constructor defaults and keeps it, so every later read
    /// returns that same object.
    /// </summary>
    internal static RenderSettings Instance {
        get {
            if (instance == null) {
                instance = new RenderSettings();
            }

            return instance;
        }
    }

    /// <summary>
    /// Scale starts at 100 and Spacing at 1.2. The remaining numbers are zero, the flags are false,
    /// and both alignments take their type's default value.
    /// </summary>
    public RenderSettings() {
        OffsetX = 0;
        OffsetY = 0;
        Scale = 100;
        Rotation = 0;
        Spacing = 1.2F;
        Alignment = default(VerticalAlignment);
        Style = default(HorizontalAlignment);
        Enabled = false;
        Flagged = false;
    }

    /// <summary>
    /// Makes a field-by-field copy, returned as `object`, so callers must cast it back to
    /// `RenderSettings`.
    /// </summary>
    public System.Object Clone() {
        return MemberwiseClone();
    }

    /// <summary>
    /// Treats this object as the old state and `other` as the new state. Each operator carries
    /// other's value, and the four checks run in a fixed order. For example, if only Scale goes
    /// from 100 to 80, exactly one horizontal scaling operator holding 80 is written.
    /// `float.Equals` counts NaN as equal to NaN. Spacing, Alignment, Style, Enabled and Flagged
    /// are never compared.
    /// </summary>
    internal void WriteDifferences(RenderSettings other, System.IO.MemoryStream stream, ExportProfile profile) {
        if (!OffsetX.Equals(other.OffsetX)) {
            WriteOperator(new SetCharSpacingOperator(other.OffsetX), stream);
        }

        if (!Rotation.Equals(other.Rotation)) {
            WriteOperator(new SetTextRiseOperator(other.Rotation), stream);
        }

        if (!Scale.Equals(other.Scale)) {
            WriteOperator(new SetHorizontalScalingOperator(other.Scale), stream);
        }

        if (!OffsetY.Equals(other.OffsetY)) {
            WriteOperator(new SetWordSpacingOperator(other.OffsetY), stream);
        }
    }

    /// <summary>
    /// The operator serializes itself through its own `WriteTo`.
    /// </summary>
    private void WriteOperator(IContentOperator contentOperator, System.IO.MemoryStream stream) {
        contentOperator.WriteTo(stream);
    }
}
