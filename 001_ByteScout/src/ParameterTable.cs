/*
 * Builds a table from labels to lists of strings, either from an ASN.1 sequence of sets of
 * identifier and string pairs mapped through the static KeyLabels table, or from comma-separated
 * key=value text split by ParameterReader. Both constructors append to the same Values lists, so a
 * repeated key keeps every value in input order. GetFirst and GetAll then read those lists by
 * label.
 */
using System;
using System.Collections;
using Org.BouncyCastle.Asn1;

class ParameterTable
{
	public static DerObjectIdentifier Key01 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 61957));
	public static DerObjectIdentifier Key02 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 58893));
	public static DerObjectIdentifier Key03 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 61909));
	public static DerObjectIdentifier Key04 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 60210));
	public static DerObjectIdentifier Key05 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 63742));
	public static DerObjectIdentifier Key06 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 61546));
	public static DerObjectIdentifier Key07 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 61731));
	public static DerObjectIdentifier Key08 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 61450));
	public static DerObjectIdentifier Key09 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 62702));
	public static DerObjectIdentifier Key10 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 60396));
	public static DerObjectIdentifier Key11 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 62398));
	public static DerObjectIdentifier Key12 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 60726));

	public static DerObjectIdentifier Key13 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 57407));
	public static DerObjectIdentifier Key14 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 59177));
	/// <summary>
	/// Key15 is the same instance as Key14, so both resolve to one label.
	/// </summary>
	public static DerObjectIdentifier Key15 = Key14;

	public static DerObjectIdentifier Key16 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 58797));
	public static DerObjectIdentifier Key17 = new DerObjectIdentifier(ResourceStrings.DecodeString("", 61382));


	public static Hashtable KeyLabels = new Hashtable();
	
	
	/// <summary>
	/// Key13 is given no label here, so pairs carrying it are dropped by the sequence constructor.
	/// </summary>
	static ParameterTable()
	{
		KeyLabels[Key01] = ResourceStrings.DecodeString("", 62243);
		KeyLabels[Key02] = ResourceStrings.DecodeString("", 58087);
		KeyLabels[Key04] = ResourceStrings.DecodeString("", 57977);
		KeyLabels[Key03] = ResourceStrings.DecodeString("", 63721);
		KeyLabels[Key05] = ResourceStrings.DecodeString("", 61766);
		KeyLabels[Key07] = ResourceStrings.DecodeString("", 60239);
		KeyLabels[Key08] = ResourceStrings.DecodeString("", 61185);
		KeyLabels[Key06] = ResourceStrings.DecodeString("", 58391);
		KeyLabels[Key14] = ResourceStrings.DecodeString("", 61633);
		KeyLabels[Key16] = ResourceStrings.DecodeString("", 60620);
		KeyLabels[Key17] = ResourceStrings.DecodeString("", 61646);
		KeyLabels[Key09] = ResourceStrings.DecodeString("", 58229);
		KeyLabels[Key10] = ResourceStrings.DecodeString("", 60547);
		KeyLabels[Key11] = ResourceStrings.DecodeString("", 63543);
		KeyLabels[Key12] = ResourceStrings.DecodeString("", 63635);
	}

	/// <summary>
	/// Each element of the sequence must be a set whose members are sequences holding an identifier
	/// first and a string second; any other shape fails the casts with InvalidCastException.
	/// </summary>
	public ParameterTable( Asn1Sequence pathObjectData )
	{
		IEnumerator e = pathObjectData.GetEnumerator();
		while (e.MoveNext())
		{
			Asn1Set oneEntry = (Asn1Set)e.Current;
			for (int i = 0; i < oneEntry.Count; i++)
			{
				Asn1Sequence pathAndFile1;
				pathAndFile1 = (Asn1Sequence)oneEntry[i];
				string pathId = (string)ParameterTable.KeyLabels[pathAndFile1[0]];
				if (pathId != null)
				{
					System.Collections.ArrayList pathFiles = (System.Collections.ArrayList)Values[pathId];
					if (pathFiles == null)
					{
						pathFiles = new System.Collections.ArrayList();
						Values[pathId] = pathFiles;
					}
					pathFiles.Add(((IAsn1String)pathAndFile1[1]).GetString());
				}
			}
		}
	}
	/// <summary>
	/// Field initializers run before either constructor body, so Values already exists in both
	/// constructors even though it is declared after the first one.
	/// </summary>
	public Hashtable Values = new Hashtable(); // [String, ArrayList]
	public ParameterTable( string initValue )
	{
		ParameterReader stok = new ParameterReader(initValue);
		while (stok.HasMore())
		{
			string field = stok.ReadToken();
			// Only the first '=' splits, so "O=B=C" gives key O and value "B=C", and a token with
			// no '=' throws. The key is upper-cased but spaces around '=' are kept, so "cn = x"
			// gives key "CN " and value " x".
			int i = field.IndexOf('=');
			if (i == -1)
			{
				throw new ArgumentException(ResourceStrings.DecodeString("", 61185));
			}
			string id = field.Substring(0, i).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			string path = field.Substring(i + 1);
			System.Collections.ArrayList pathFiles = (System.Collections.ArrayList)Values[id];
			if (pathFiles == null)
			{
				pathFiles = new System.Collections.ArrayList();
				Values[id] = pathFiles;
			}
			pathFiles.Add(path);
		}
	}

	/// <summary>
	/// Lists are created only when a value is added, so an existing key always has at least one
	/// element; a missing key gives null.
	/// </summary>
	public string GetFirst( string id )
	{
		System.Collections.ArrayList _al = (System.Collections.ArrayList)this.Values[id];
		if (_al != null)
			return (string)_al[0];
		return null;
	}

	/// <summary>
	/// Returns the stored list itself, so changes made by the caller show up in this table; a
	/// missing key gives null.
	/// </summary>
	public System.Collections.ArrayList GetAll( String id )
	{
		System.Collections.ArrayList _al = (System.Collections.ArrayList)this.Values[id];
		return _al;
	}

	public Hashtable GetTable()
	{
		return this.Values;
	}

	/// <summary>
	/// Hashtable does not override ToString, so this gives the type name rather than the entries.
	/// </summary>
	public override String ToString()
	{
		return Values.ToString();
	}
}
