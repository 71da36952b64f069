/*
 * Defines a small exception hierarchy rooted at ExtractionException, whose four subclasses
 * separate permission, password, damaged-document and failed-extraction conditions, so a caller
 * can catch the base type for any of them or a single subclass for one case. Each constructor only
 * passes its message and optional inner exception to the base.
 */
using System;

internal class ExtractionException : Exception {
    public ExtractionException(string message) : base(message) {
    }

    public ExtractionException(string message, Exception innerException) : base(message, innerException) {
    }
} // class ExtractionException

internal class PdfPermissionsException : ExtractionException {
    public PdfPermissionsException(string message) : base(message) {
    }

    public PdfPermissionsException(string message, Exception innerException) : base(message, innerException) {
    }
} // class PdfPermissionsException

internal class InternalPasswordException : ExtractionException {
    public InternalPasswordException(string message) : base(message) {
    }

    public InternalPasswordException(string message, Exception innerException) : base(message, innerException) {
    }
} // class InternalPasswordException

internal class DamagedDocumentException : ExtractionException {
    public DamagedDocumentException(string message) : base(message) {
    }

    public DamagedDocumentException(string message, Exception innerException) : base(message, innerException) {
    }
} // class DamagedDocumentException

/// <summary>
/// Used for a general extraction failure that needs no more specific subclass.
/// </summary>
internal class ExtractionFailedException : ExtractionException {
    /// <summary>
    /// This form takes its message from ResourceStrings.DecodeString, so it can be thrown without a
    /// caller-supplied message.
    /// </summary>
    public ExtractionFailedException()
        : base(ResourceStrings.DecodeString("", 61067)) {
    }

    public ExtractionFailedException(string message) : base(message) {
    }

    public ExtractionFailedException(string message, Exception innerException) : base(message, innerException) {
    }
} // class ExtractionFailedException
