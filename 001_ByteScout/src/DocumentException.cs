using System;

/// <summary>
/// Base for the three exception types below, each of which passes its message and optional inner
/// exception straight to Exception, so a catch on DocumentException also catches all of them.
/// </summary>
internal class DocumentException : Exception
{
    public DocumentException(string name) : base(name)
    {
    }

    public DocumentException(string name, Exception inner) : base(name, inner)
    {
    }
}

/// <summary>
/// Adds no members and only lets callers catch this case apart from other DocumentException errors.
/// </summary>
internal class PasswordException : DocumentException
{
    public PasswordException(string name) : base(name)
    {
    }

    public PasswordException(string name, Exception inner) : base(name, inner)
    {
    }
}

internal class RenderException2 : DocumentException
{
    public RenderException2(string name) : base(name)
    {
    }

    public RenderException2(string name, Exception inner) : base(name, inner)
    {
    }
}

internal class ExportCanceledException : DocumentException
{
    /// <summary>
    /// The parameterless form takes its message from ResourceStrings.DecodeString rather than from
    /// the caller.
    /// </summary>
    public ExportCanceledException() : base(ResourceStrings.DecodeString("\u0002\u0003a", 0xF045))
    {
    }

    public ExportCanceledException(string name) : base(name)
    {
    }

    public ExportCanceledException(string name, Exception inner) : base(name, inner)
    {
    }
}
