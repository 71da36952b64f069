using System;
using System.Data;
using System.IO;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// A scalar event: its type is Phase3.Scalar, and it carries the value, the style and the two
/// implicit flags.
/// </summary>
internal class SequenceEndEvent : ResolutionContext
{
    private readonly string value;

    private readonly YamlDotNet.Core.ScalarStyle style;

    private readonly bool isPlainImplicit;

    private readonly bool isQuotedImplicit;

    internal override Phase3 EventType
    {
        get
        {
            return Phase3.Scalar;
        }
    }

    public string Value
    {
        get
        {
            return this.value;
        }
    }

    public YamlDotNet.Core.ScalarStyle Style
    {
        get
        {
            return this.style;
        }
    }

    public bool IsPlainImplicit
    {
        get
        {
            return this.isPlainImplicit;
        }
    }

    public bool IsQuotedImplicit
    {
        get
        {
            return this.isQuotedImplicit;
        }
    }

    /// <summary>
    /// Explicit only when both implicit flags are false; the short constructors set both to true,
    /// so their events are never explicit.
    /// </summary>
    public override bool IsExplicit
    {
        get
        {
            return !this.isPlainImplicit && !this.isQuotedImplicit;
        }
    }

    public SequenceEndEvent(string anchor, string tag, string value, YamlDotNet.Core.ScalarStyle style, bool isPlainImplicit, bool isQuotedImplicit, YamlDotNet.Core.Mark start, YamlDotNet.Core.Mark end)
        : base(anchor, tag, start, end)
    {
        this.value = value;
        this.style = style;
        this.isPlainImplicit = isPlainImplicit;
        this.isQuotedImplicit = isQuotedImplicit;
    }

    public SequenceEndEvent(string anchor, string tag, string value, YamlDotNet.Core.ScalarStyle style, bool isPlainImplicit, bool isQuotedImplicit)
        : this(anchor, tag, value, style, isPlainImplicit, isQuotedImplicit, YamlDotNet.Core.Mark.Empty, YamlDotNet.Core.Mark.Empty)
    {
    }

    /// <summary>
    /// With no anchor or tag given, the scalar has style Any, both implicit flags and empty marks.
    /// </summary>
    public SequenceEndEvent(string value)
        : this(null, null, value, YamlDotNet.Core.ScalarStyle.Any, true, true, YamlDotNet.Core.Mark.Empty, YamlDotNet.Core.Mark.Empty)
    {
    }

    public SequenceEndEvent(string tag, string value)
        : this(null, tag, value, YamlDotNet.Core.ScalarStyle.Any, true, true, YamlDotNet.Core.Mark.Empty, YamlDotNet.Core.Mark.Empty)
    {
    }

    public SequenceEndEvent(string anchor, string tag, string value)
        : this(anchor, tag, value, YamlDotNet.Core.ScalarStyle.Any, true, true, YamlDotNet.Core.Mark.Empty, YamlDotNet.Core.Mark.Empty)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "Scalar [Anchor={0}, Tag={1}, Value={2} Style={3} IsPlainImplicit={4} IsQuotedImplicit={5}]", new object[]
        {
            cbta,
            base.cbtb,
            value,
            style,
            isPlainImplicit,
            isQuotedImplicit
        });
    }

    public override void Accept(IEventDispatcher visitor)
    {
        // The call binds at compile time to the Dispatch overload that best fits this class, so
        // the visitor needs no type test.
        visitor.Dispatch(this);
    }
}

/// <summary>
/// A sequence start event (Phase3.SequenceStart) whose NestingLevel is always 1.
/// </summary>
internal class MappingStartEvent : ResolutionContext
{
    private readonly bool isImplicit;

    private readonly YamlDotNet.Core.Events.SequenceStyle style;

    public override int NestingLevel
    {
        get
        {
            return 1;
        }
    }

    internal override Phase3 EventType
    {
        get
        {
            return Phase3.SequenceStart;
        }
    }

    public bool IsImplicit
    {
        get
        {
            return this.isImplicit;
        }
    }

    /// <summary>
    /// Always the negation of IsImplicit, so the two properties never agree.
    /// </summary>
    public override bool IsExplicit
    {
        get
        {
            return !this.isImplicit;
        }
    }

    public YamlDotNet.Core.Events.SequenceStyle Style
    {
        get
        {
            return this.style;
        }
    }

    /// <summary>
    /// The marks give the event's source span; the shorter constructor passes Mark.Empty for both.
    /// </summary>
    public MappingStartEvent(string anchor, string tag, bool isImplicit, YamlDotNet.Core.Events.SequenceStyle style, YamlDotNet.Core.Mark start, YamlDotNet.Core.Mark end)
        : base(anchor, tag, start, end)
    {
        this.isImplicit = isImplicit;
        this.style = style;
    }

    public MappingStartEvent(string anchor, string tag, bool isImplicit, YamlDotNet.Core.Events.SequenceStyle style)
        : this(anchor, tag, isImplicit, style, YamlDotNet.Core.Mark.Empty, YamlDotNet.Core.Mark.Empty)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "SequenceStart [Anchor={0}, Tag={1}, IsImplicit={2} Style={3}]", new object[]
        {
            base.cbta,
            base.cbtb,
            isImplicit,
            style
        });
    }

    public override void Accept(IEventDispatcher visitor)
    {
        visitor.Dispatch(this);
    }
}

