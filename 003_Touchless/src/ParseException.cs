/*
 * Defines ParseException and its subclasses, which the shown code throws from the tokenizer, the
 * clone methods and the range filter; each subclass only forwards a message to the base, so
 * catching ParseException catches all of them.
 */
using System;

class ParseException : Exception
{
    public ParseException(String message)
    : base(message)
    {

    }
}

class CapacityExceededException : ParseException
{
    /// <summary>
    /// Takes no argument and always passes the same fixed text to the base.
    /// </summary>
    public CapacityExceededException()
    : base("Environment already exists")
    {
    }
}

class MathException : ParseException
{
    public MathException(String message)
    : base(message)
    {
    }
}

class InsufficientItemsException : ParseException
{
    public InsufficientItemsException(String message)
    : base(message)
    {
    }
}

class SyntaxException : ParseException
{
    public SyntaxException(String message)
    : base(message)
    {

    }
}

class EvaluationException : ParseException
{
    public EvaluationException(String message)
    : base(message)
    {

    }
}

class ValueParseException : ParseException
{
    public ValueParseException(String message)
    : base(message)
    {
    }
}
