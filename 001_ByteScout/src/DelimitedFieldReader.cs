/*
 * Splits a string into delimiter-separated fields, returning one trimmed field per ReadField call
 * and null once the text is used up. Double quotes toggle a quoted mode and are dropped, and a
 * backslash takes the next character literally. Callers loop on HasMoreFields, which turns false
 * after the final field.
 */
using System;

internal class DelimitedFieldReader
{
    String text;
    /// <summary>
    /// Index of the last delimiter consumed: -1 before any read, text.Length after the last field.
    /// </summary>
    int position;
    char delimiter;
    System.Text.StringBuilder buffer = new System.Text.StringBuilder();

    public DelimitedFieldReader(String text) 
        : this(text, ',')
    {
    }

    public DelimitedFieldReader(String text, char delimiter)
    {
        this.text = text;
        this.position = -1;
        this.delimiter = delimiter;
    }

    public bool HasMoreFields()
    {
        return this.position != this.text.Length;
    }

    public String ReadField()
    {
        if (this.position == this.text.Length)
            return null;

        bool inQuotes = false;
        this.buffer.Remove(0, this.buffer.Length);
        bool ignoreNext = false;
        int lastDelimiter;
        for (lastDelimiter = this.position + 1; lastDelimiter < this.text.Length; lastDelimiter++)
        {
            char ch = this.text[lastDelimiter];
            if (ch == '"') 
            {
                if (ignoreNext)
                {
                    this.buffer.Append(ch);
                    ignoreNext = false;
                } else
                {
                    inQuotes = !inQuotes;
                }
            } else if (ignoreNext || inQuotes) 
            {
                // Quoted or escaped '#' after '=' and '+' (unless '+' delimits) get a backslash
                // prepended, so quoted a+b yields a\+b.
                if (ch == '#' && this.buffer.Length > 0 && this.buffer[this.buffer.Length - 1] == '=')
                    this.buffer.Append('\\');
                else if (ch == '+' && this.delimiter != '+') 
                    this.buffer.Append('\\');
                this.buffer.Append(ch);
                ignoreNext = false;
            } else if (ch == '\\') 
            {
                ignoreNext = true;
            } else if (ch == this.delimiter) 
                break;
            else
                this.buffer.Append(ch);
        }
        // For "a,b" the first call stops at index 1, so the second starts at 2 and ends at 3, the
        // length.
        this.position = lastDelimiter;
        return this.buffer.ToString().Trim();
    }
}
