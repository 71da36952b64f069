/*
 * Holds one entry made of text fields, a number and an owning CellRange2Collection, with all state
 * exposed through plain get/set properties and no validation.
 */
using System;

internal class Record
{
    private string label;
    private string value;
    private string category;
    private string description;
    private UInt32 number;
    private CellRange2Collection owner;
    private string note;

    /// <summary>
    /// Leaves the owner null and the category and value empty; Label, Description and Note start as
    /// null.
    /// </summary>
    internal Record() : this(null, string.Empty, string.Empty) { }

    internal Record(CellRange2Collection owner, string category, string value)
    {
        this.owner = owner;
        this.category = category;
        this.value = value;
    }

    /// <summary>
    /// Only the text form of number goes into Value, with 0 mapped to an empty string and 42 to
    /// "42"; the Number property is not set here and reads 0 until assigned.
    /// </summary>
    internal Record(CellRange2Collection owner, string category, UInt32 number)
    {
        this.owner = owner;
        this.category = category;
        if (number == 0)
        {
            this.value = string.Empty;
        }
        else
        {
            this.value = number.ToString();
        }
    }

    public string Label
    {
        get { return label; }
        set { label = value; }
    }
    public string Value
    {
        get { return this.value; }

        set { this.value = value; }
    }
    public string Category
    {
        get { return category; }
        set { category = value; }
    }
    public string Description
    {
        get { return description; }
        set { description = value; }
    }
    public UInt32 Number
    {
        get { return number; }
        set { number = value; }
    }
    public CellRange2Collection Owner
    {
        get { return owner; }
        set { owner = value; }
    }
    public string Note
    {
        get { return note; }
        set { note = value; }
    }
}
