/*
 * Defines a family of token types, each pairing a settable Text string with a fixed EntryKind
 * returned by Type, and each implementing ContentCommand so all can be handled through that one
 * interface. Each type stores only its text. The kind is not stored but comes from the type
 * itself, so it cannot be changed after creation. Most are structs with copy semantics, while
 * CommentToken and OperatorToken are classes shared by reference, and only the struct getters
 * carry the Tag attribute.
 */
#region [ Using ]

using System;

#endregion

/// <summary>
/// As a struct, assigning a NameToken copies its text, and a change to the copy's Text leaves the
/// original unchanged. A default NameToken has null Text.
/// </summary>
struct NameToken : ContentCommand
{
    string nameText;

	/// <summary>
	/// Storing a struct token as ContentCommand boxes a copy, so later changes to the original
	/// variable do not reach the stored value.
	/// </summary>
	public String Text
	{
		[Tag]
		get
		{
			return  this.nameText;
		}
		set
		{
			 this.nameText = value;
		}
	}

	/// <summary>
	/// Type ignores Text: a NameToken reports EntryKind.Name even when Text is null or empty.
	/// </summary>
	public EntryKind Type
    {
        get { return EntryKind.Name; }
    }
}

/// <summary>
/// Struct tokens compare by value under the default Equals, so two ValueTokens with the same Text
/// are equal, whereas two CommentTokens with the same Text are equal only when they are the same
/// object.
/// </summary>
struct ValueToken : ContentCommand
{
    string valueText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.valueText;
		}
		set
		{
			 this.valueText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Value; }
    }
}

/// <summary>
/// Unlike most tokens here, this is a class: every holder of a reference sees the same Text, and an
/// unassigned variable of this type is null rather than a token with null Text.
/// </summary>
class CommentToken : ContentCommand
{
    string commentText;

    public String Text
	{
		get
		{
			return  this.commentText;
		}
		set
		{
			 this.commentText = value;
		}
	}
    public EntryKind Type
    {
        get { return EntryKind.Comment; }
    }
}

/// <summary>
/// The text is stored exactly as given, with no quoting or escaping added or removed.
/// </summary>
struct StringToken : ContentCommand
{
    string stringText;

	public String Text
	{
		[Tag]
		get
		{
			return  this.stringText;
		}
		set
		{
			 this.stringText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.String; }
    }
}

/// <summary>
/// The number is kept as text with no parsing or checking, so any string, including non-numeric
/// text, is accepted.
/// </summary>
struct NumberToken : ContentCommand
{
    string numberText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.numberText;
		}
		set
		{
			 this.numberText = value;
		}
	}


	public EntryKind Type
    {
        get { return EntryKind.Number; }
    }
}

/// <summary>
/// As a class, an OperatorToken passed around keeps one shared Text, and changing it through any
/// reference changes it for all holders.
/// </summary>
class OperatorToken : ContentCommand
{
    string operatorText;

     public String Text
	{
		get
		{
			return  this.operatorText;
		}
		set
		{
			 this.operatorText = value;
		}
	}

    public EntryKind Type
    {
        get { return EntryKind.Operator; }
    }
}

struct KeywordToken : ContentCommand
{
    string keywordText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.keywordText;
		}
		set
		{
			 this.keywordText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Keyword; }
    }
}

struct PunctuationToken : ContentCommand
{
    string punctuationText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.punctuationText;
		}
		set
		{
			 this.punctuationText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Punctuation; }
    }
}

struct SymbolToken : ContentCommand
{
    string symbolText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.symbolText;
		}
		set
		{
			 this.symbolText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Symbol; }
    }
}

struct BlockToken : ContentCommand
{
    string blockText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.blockText;
		}
		set
		{
			 this.blockText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Block; }
    }
}

struct LabelToken : ContentCommand
{
    string labelText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.labelText;
		}
		set
		{
			 this.labelText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Label; }
    }
}

struct ReferenceToken : ContentCommand
{
    string referenceText;

	public String Text
	{
		[Tag]
		get
		{
			return  this.referenceText;
		}
		set
		{
			 this.referenceText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Reference; }
    }
}

struct DirectiveToken : ContentCommand
{
    string directiveText;

	public String Text
	{
		[Tag]
		get
		{
			return  this.directiveText;
		}
		set
		{
			 this.directiveText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Directive; }
    }
}

struct SpacingToken : ContentCommand
{
    string spacingText;

	public String Text
	{
		[Tag]
		get
		{
			return  this.spacingText;
		}
		set
		{
			 this.spacingText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Spacing; }
    }
}

struct LiteralToken : ContentCommand
{
    string literalText;

	public String Text
	{
		[Tag]
		get
		{
			return  this.literalText;
		}
		set
		{
			 this.literalText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Literal; }
    }
}

struct TagToken : ContentCommand
{
    string tagText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.tagText;
		}
		set
		{
			 this.tagText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Tag; }
    }
}

struct AttributeToken : ContentCommand
{
    string attributeText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.attributeText;
		}
		set
		{
			 this.attributeText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Attribute; }
    }
}

struct EscapeToken : ContentCommand
{
    string escapeText;

	public String Text
	{
		[Tag]
		get
		{
			return  this.escapeText;
		}
		set
		{
			 this.escapeText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Escape; }
    }
}

/// <summary>
/// Only records text and the Error kind; it neither throws nor reports anything itself.
/// </summary>
struct ErrorToken : ContentCommand
{
    string errorText;

	public String Text
	{
		[Tag]
		get
		{
			return  this.errorText;
		}
		set
		{
			 this.errorText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Error; }
    }
}

struct ExpressionToken : ContentCommand
{
    string expressionText;

	public String Text
	{
		[Tag]
		get
		{
			return  this.expressionText;
		}
		set
		{
			 this.expressionText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Expression; }
    }
}

struct StatementToken : ContentCommand
{
    string statementText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.statementText;
		}
		set
		{
			 this.statementText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Statement; }
    }
}

struct ParameterToken : ContentCommand
{
    string parameterText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.parameterText;
		}
		set
		{
			 this.parameterText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Parameter; }
    }
}

struct ArgumentToken : ContentCommand
{
    string argumentText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.argumentText;
		}
		set
		{
			 this.argumentText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Argument; }
    }
}

struct TerminatorToken : ContentCommand
{
    string terminatorText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.terminatorText;
		}
		set
		{
			 this.terminatorText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Terminator; }
    }
}

struct ConstantToken : ContentCommand
{
    string constantText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.constantText;
		}
		set
		{
			 this.constantText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Constant; }
    }
}

struct MarkerToken : ContentCommand
{
    string markerText;
    
	public String Text
	{
		[Tag]
		get
		{
			return  this.markerText;
		}
		set
		{
			 this.markerText = value;
		}
	}

	public EntryKind Type
    {
        get { return EntryKind.Marker; }
    }
}
