/// <summary>
/// Holds eleven independent boolean settings and moves them to and from a single XML element. They
/// can be left all false, set from a chart image (only the third flag is taken from its IsMovable),
/// or read from the attributes of the element the reader is on. The XML constructor checks each
/// attribute name against decoded resource strings and sets the matching flag from the attribute
/// value. WriteOptions does the reverse: it writes nothing when every flag is false, and otherwise
/// writes one element with an attribute for each flag that is true, all attributes sharing one
/// decoded value. The properties only pass values to and from the fields, with no checks.
/// </summary>
internal class BooleanOptions
{
    /// <summary>
    /// Eleven backing fields, all false by default; each has a matching property and is read
    /// directly by WriteOptions.
    /// </summary>
    private bool firstFlag;

    private bool secondFlag;

    private bool thirdFlag;

    private bool fourthFlag;

    private bool fifthFlag;

    private bool sixthFlag;

    private bool seventhFlag;

    private bool eighthFlag;

    private bool ninthFlag;

    private bool tenthFlag;

    private bool eleventhFlag;

    public BooleanOptions()
    {
    }

    /// <summary>
    /// Only ThirdFlag is copied from the image; the other ten flags keep their default of false.
    /// </summary>
    public BooleanOptions(ChartImage image)
    {
        this.ThirdFlag = image.IsMovable;
    }

    public BooleanOptions(global::System.Xml.XmlReader reader)
    {
        // Walks every attribute of the current element; if there are no attributes the loop never
        // runs and all flags stay false.
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;
            // Names are compared exactly and case-sensitively; an attribute that matches none of
            // the branches is skipped without error.
            if (name == ResourceStrings.DecodeString("", 63306))
            {
                // The value is parsed as an integer with invariant culture, and only 1 means true.
                // For example, "1" gives 1 == 1, so the flag is true, while "0" or "2" gives
                // false. A non-numeric value makes int.Parse throw, which ends the constructor
                // part-way, with later flags unset.
                this.FirstFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
            else if (name == ResourceStrings.DecodeString("", 62157))
            {
                this.SecondFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
            else if (name == ResourceStrings.DecodeString("", 58597))
            {
                this.ThirdFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
            else if (name == ResourceStrings.DecodeString("", 59974))
            {
                this.FourthFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
            else if (name == ResourceStrings.DecodeString("", 61751))
            {
                this.FifthFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
            else if (name == ResourceStrings.DecodeString("", 62260))
            {
                this.SixthFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
            else if (name == ResourceStrings.DecodeString("", 63365))
            {
                this.SeventhFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
            else if (name == ResourceStrings.DecodeString("", 61857))
            {
                this.EighthFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
            else if (name == ResourceStrings.DecodeString("", 59571))
            {
                this.NinthFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
            else if (name == ResourceStrings.DecodeString("", 63558))
            {
                this.TenthFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
            else if (name == ResourceStrings.DecodeString("", 58510))
            {
                this.EleventhFlag = int.Parse(reader.Value, global::System.Globalization.CultureInfo.InvariantCulture) == 1;
            }
        }

        // Moves the reader from its last attribute back to the owning element, so the caller can
        // go on reading content or siblings from a known position.
        reader.MoveToElement();
    }

    /// <summary>
    /// Setters take effect immediately on the next WriteOptions call; there is no validation or
    /// change notification.
    /// </summary>
    public bool FirstFlag
    {
        get
        {
            return this.firstFlag;
        }

        set
        {
            this.firstFlag = value;
        }
    }

    public bool SecondFlag
    {
        get
        {
            return this.secondFlag;
        }

        set
        {
            this.secondFlag = value;
        }
    }

    public bool ThirdFlag
    {
        get
        {
            return this.thirdFlag;
        }

        set
        {
            this.thirdFlag = value;
        }
    }

    public bool FourthFlag
    {
        get
        {
            return this.fourthFlag;
        }

        set
        {
            this.fourthFlag = value;
        }
    }

    public bool FifthFlag
    {
        get
        {
            return this.fifthFlag;
        }

        set
        {
            this.fifthFlag = value;
        }
    }

    public bool SixthFlag
    {
        get
        {
            return this.sixthFlag;
        }

        set
        {
            this.sixthFlag = value;
        }
    }

    public bool SeventhFlag
    {
        get
        {
            return this.seventhFlag;
        }

        set
        {
            this.seventhFlag = value;
        }
    }

    public bool EighthFlag
    {
        get
        {
            return this.eighthFlag;
        }

        set
        {
            this.eighthFlag = value;
        }
    }

    public bool NinthFlag
    {
        get
        {
            return this.ninthFlag;
        }

        set
        {
            this.ninthFlag = value;
        }
    }

    public bool TenthFlag
    {
        get
        {
            return this.tenthFlag;
        }

        set
        {
            this.tenthFlag = value;
        }
    }

    public bool EleventhFlag
    {
        get
        {
            return this.eleventhFlag;
        }

        set
        {
            this.eleventhFlag = value;
        }
    }

    public void WriteOptions(global::System.Xml.XmlWriter writer)
    {
        // Early exit keeps a default instance out of the output entirely, so reading an absent
        // element leaves all flags false again.
        if (!this.firstFlag && !this.secondFlag && !this.thirdFlag && !this.fourthFlag && !this.fifthFlag && !this.sixthFlag && !this.seventhFlag && !this.eighthFlag && !this.ninthFlag && !this.tenthFlag && !this.eleventhFlag)
        {
            return;
        }

        // This element must be closed by the WriteEndElement at the end, and all attributes must
        // be written before any content is added to it.
        writer.WriteStartElement(ResourceStrings.DecodeString("", 59067));
        if (this.firstFlag)
        {
            // Only true flags produce attributes; false ones are left out, which matches the
            // constructor treating a missing attribute as false.
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 63088), ResourceStrings.DecodeString("", 59000));
        }

        if (this.secondFlag)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 63088), ResourceStrings.DecodeString("", 59000));
        }

        if (this.thirdFlag)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 59545), ResourceStrings.DecodeString("", 59000));
        }

        if (this.fourthFlag)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 57530), ResourceStrings.DecodeString("", 59000));
        }

        if (this.fifthFlag)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 57389), ResourceStrings.DecodeString("", 59000));
        }

        if (this.sixthFlag)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 60479), ResourceStrings.DecodeString("", 59000));
        }

        if (this.seventhFlag)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 61251), ResourceStrings.DecodeString("", 59000));
        }

        if (this.eighthFlag)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 62641), ResourceStrings.DecodeString("", 59000));
        }

        if (this.ninthFlag)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 57635), ResourceStrings.DecodeString("", 59000));
        }

        if (this.tenthFlag)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 62320), ResourceStrings.DecodeString("", 59000));
        }

        if (this.eleventhFlag)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 58785), ResourceStrings.DecodeString("", 59000));
        }

        // Closes the element opened above, leaving the writer at the same depth it had on entry.
        writer.WriteEndElement();
    }
}
