/// <summary>
/// Reads ten boolean flags, in one pass in the constructor, from the attributes of the element the
/// given XmlReader is on. Each attribute whose qualified name exactly matches one of ten fixed
/// names is parsed as an invariant-culture integer. Its flag becomes true only for the value 1.
/// Unmatched attributes are skipped, and a flag whose attribute is absent stays false.
/// </summary>
internal class FlagAttributeReader
{
	public bool FlagOne { get; set; }

	public bool FlagTwo { get; set; }

	public bool FlagThree { get; set; }

	public bool FlagFour { get; set; }

	public bool FlagFive { get; set; }

	public bool FlagSix { get; set; }

	public bool FlagSeven { get; set; }

	public bool FlagEight { get; set; }

	public bool FlagNine { get; set; }

	public bool FlagTen { get; set; }

	public FlagAttributeReader(System.Xml.XmlReader reader)
	{
		while (reader.MoveToNextAttribute())
		{
			string name = reader.Name;
			switch (name)
			{
				case ":_desK__l_CKJ3BGQ2FJMJHE":
					// A non-integer value makes int.Parse throw FormatException, which leaves the
					// constructor partway through with any earlier flags already set.
					FlagOne = (int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1);
					break;
				case "_m_5_De_qIG_a_q3G9":
					FlagTwo = (int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1);
					break;
				case ":_T___txk0H0_GGOSBO":
					FlagThree = (int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1);
					break;
				case ":_E1M8BC8PL6FH_CLL1":
					FlagFour = (int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1);
					break;
				case ".__KUL6IO7_BUNJ1PI":
					FlagFive = (int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1);
					break;
				case "__uqaVBEMk9I0sk4":
					FlagSix = (int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1);
					break;
				case ".__KUL6IO7_BFJOAQ":
					FlagSeven = (int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1);
					break;
				case ".B055Biv_k4Om_OJA":
					FlagEight = (int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1);
					break;
				case "K9ceTaUn30PGH_rT":
					FlagNine = (int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1);
					break;
				case "Lms4NHg57FntWTJ3":
					FlagTen = (int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture) == 1);
					break;
			}
		}
		// Moves the reader from the last attribute back to the element so the caller can keep
		// reading its content.
		reader.MoveToElement();
	}
}
