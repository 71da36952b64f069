/*
 * Exposes a PdfDictionary2 as named text and date fields, each stored as a PdfString under a key
 * obtained from ResourceStrings.DecodeString. The text getters return an empty string when the
 * entry is not a PdfString. The date getters fall back to DateTime.MinValue through
 * DataFormatting.ParseDateOrMin, and the date setters store the ASCII bytes of
 * DataFormatting.FormatTimestamp. AllValues collects the remaining entries as text, and
 * SetIdentity writes one value under two keys. A dictionary passed to the constructor is used
 * directly, so every setter changes it.
 */
using System;
using System.Collections.Generic;

internal class UserSettings
{
	private readonly PdfDictionary2 store;

	public string Username
	{
		get
		{
			// The as cast treats a null entry and an entry of another type the same way, and both
			// give an empty string.
			PdfString entry = store[ResourceStrings.DecodeString("", 60859)] as PdfString;
			return entry != null ? entry.GetText() : "";
		}
		set
		{
			// A null value is stored as an empty string, so the setter always writes an entry.
			store.Set(ResourceStrings.DecodeString("", 62208), new PdfString(value ?? ""));
		}
	}

	public string Password
	{
		get
		{
			PdfString entry = store[ResourceStrings.DecodeString("", 58032)] as PdfString;
			return entry != null ? entry.GetText() : "";
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 61550), new PdfString(value ?? ""));
		}
	}

	public string Email
	{
		get
		{
			PdfString entry = store[ResourceStrings.DecodeString("", 58669)] as PdfString;
			return entry != null ? entry.GetText() : "";
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 60739), new PdfString(value ?? ""));
		}
	}

	public string Token
	{
		get
		{
			PdfString entry = store[ResourceStrings.DecodeString("", 57888)] as PdfString;
			return entry != null ? entry.GetText() : "";
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 58106), new PdfString(value ?? ""));
		}
	}

	public string Region
	{
		get
		{
			PdfString entry = store[ResourceStrings.DecodeString("", 61244)] as PdfString;
			return entry != null ? entry.GetText() : "";
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 59905), new PdfString(value ?? ""));
		}
	}

	public string Locale
	{
		get
		{
			PdfString entry = store[ResourceStrings.DecodeString("", 57871)] as PdfString;
			return entry != null ? entry.GetText() : "";
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 58688), new PdfString(value ?? ""));
		}
	}

	public DateTime ExpiresAt
	{
		get
		{
			PdfString entry = store[ResourceStrings.DecodeString("", 57605)] as PdfString;
			// An entry that is not a PdfString gives DateTime.MinValue here without calling the
			// parser.
			return entry != null ? DataFormatting.ParseDateOrMin(entry.GetText()) : DateTime.MinValue;
		}
		set
		{
			string s = DataFormatting.FormatTimestamp(value);
			// The date is stored as raw ASCII bytes of the formatted timestamp instead of going
			// through the string constructor used by the text setters.
			store.Set(ResourceStrings.DecodeString("", 63196), new PdfString(System.Text.Encoding.ASCII.GetBytes(s), false));
		}
	}

	public string DeviceId
	{
		get
		{
			PdfString entry = store[ResourceStrings.DecodeString("", 63473)] as PdfString;
			if (entry == null)
			{
				return string.Empty;
			}
			// This property has no setter, and its stored text passes through
			// DataFormatting.ParseMatchInfo instead of being returned as it is.
			return DataFormatting.ParseMatchInfo(entry.GetText());
		}
	}

	public DateTime LastUpdated
	{
		get
		{
			PdfString entry = store[ResourceStrings.DecodeString("", 62725)] as PdfString;
			return entry != null ? DataFormatting.ParseDateOrMin(entry.GetText()) : DateTime.MinValue;
		}
		set
		{
			string s = DataFormatting.FormatTimestamp(value);
			store.Set(ResourceStrings.DecodeString("", 58294), new PdfString(System.Text.Encoding.ASCII.GetBytes(s), false));
		}
	}

	public string SessionId
	{
		get
		{
			PdfString entry = store[ResourceStrings.DecodeString("", 62102)] as PdfString;
			if (entry == null)
			{
				return string.Empty;
			}
			// Follows the same pattern as DeviceId: read-only, empty when the entry is missing,
			// otherwise parsed by ParseMatchInfo.
			return DataFormatting.ParseMatchInfo(entry.GetText());
		}
	}

	public Dictionary<string, string> AllValues
	{
		get
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			string[] keys = store.GetKeys();
			foreach (string key in keys)
			{
				// Nine keys are excluded from the result; every other key in the store is copied.
				if (!(key == ResourceStrings.DecodeString("", 62855)) && !(key == ResourceStrings.DecodeString("", 59391)) && !(key == ResourceStrings.DecodeString("", 62063)) && !(key == ResourceStrings.DecodeString("", 60716)) && !(key == ResourceStrings.DecodeString("", 58043)) && !(key == ResourceStrings.DecodeString("", 62441)) && !(key == ResourceStrings.DecodeString("", 60848)) && !(key == ResourceStrings.DecodeString("", 57881)) && !(key == ResourceStrings.DecodeString("", 57747)))
				{
					PdfString entry = store[key] as PdfString;
					// An entry that is not a PdfString is added with an empty string as its value.
					dictionary.Add(key, entry?.GetText() ?? "");
				}
			}
			return dictionary;
		}
	}

	internal UserSettings()
	{
		// Starts with a new, empty dictionary owned by this instance.
		store = new PdfDictionary2();
	}

	internal UserSettings(PdfDictionary2 source)
	{
		// The dictionary is kept by reference, so changes made through this wrapper also appear to
		// whoever holds the source and to callers of GetStore.
		store = source;
	}

	internal PdfDictionary2 GetStore()
	{
		return store;
	}

	internal void SetIdentity(string identity)
	{
		// Unlike the property setters, this does not replace a null identity with an empty string
		// before building the PdfString.
		store.Set(ResourceStrings.DecodeString("", 63276), new PdfString(identity));
		store.Set(ResourceStrings.DecodeString("", 57630), new PdfString(identity));
	}
}
