/// <summary>
/// Record with code 0xa0 holding two strings whose concatenation is its ToString text. GetValue
/// returns a separate tokenValue field rather than either string.
/// </summary>
internal class TextPair:BaseRecord
{
  public string First
  {
    get{return first;}
    set{first = value;}
  }
  public string Second
  {
    get{return second;}
    set{second = value;}
  }
  internal TextPair(string a, string b) : base(0xa0)
  {
    First = a;
    Second = b;
  }
  internal override object GetValue()
  {
    return tokenValue;
  }
  public override string ToString()
  {
    return First + Second;
  }
  private string first;
  private string second;
  private object tokenValue;
} 
