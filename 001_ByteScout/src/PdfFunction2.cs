/*
 * Abstract base for PDF function objects: each reports its function type, domain, range and
 * backing stream.
 */
using System;

internal abstract class PdfFunction2
{
    public abstract FunctionType FunctionType
    {
        get;
    }

    public abstract float[] Domain
    {
        get; set;
    }

    public abstract float[] Range
    {
        get; set;
    }

    public abstract PdfStream Dictionary
    {
        get;
    }
    protected PdfFunction2()
    {
    }
}
