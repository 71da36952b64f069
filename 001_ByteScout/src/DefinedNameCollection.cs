/*
 * Keeps two ushort-keyed string tables and answers lookups across them: a built-in table filled in
 * the constructor, and a custom table that callers replace through HighStrings or grow through
 * SetString and AddString. SetString routes each key by the 164 boundary. GetString searches the
 * built-in table first and then the custom one, except that key 0x000E always yields the current
 * culture's short date pattern. Count, GetKeyAt, GetValueAt, ContainsId and LookupString see only
 * the custom table, so a caller can walk it by index from 0 to Count - 1 in ascending key order.
 */
using System;
using System.Collections.Generic;
using System.Collections;

internal class DefinedNameCollection
{
    /// <summary>
    /// Built-in table; SortedList compares its keys, so every key must be a boxed ushort, because
    /// ushort comparison throws when handed a key of another numeric type.
    /// </summary>
    SortedList ShellFolders = new SortedList();
    /// <summary>
    /// Custom table; AddString and GetKeyAt cast its keys back to ushort, so any list assigned
    /// through HighStrings must also use ushort keys.
    /// </summary>
    SortedList customGuid = new SortedList();

    /// <summary>
    /// replaces the list of custom strings (keys from 164 up)
    /// </summary>
    internal SortedList HighStrings
    {
        set
        {
            // The caller's list object itself becomes the custom table, so later changes the
            // caller makes to it show up here; keys below 164 in it are kept, but GetString
            // returns the built-in entry when both tables hold the same key.
            customGuid = value;
        }// Set         
    }

    /// <summary>
    /// Keys 0x0017 through 0x0024 are left out of the built-in table, so GetString for them falls
    /// through to the custom table.
    /// </summary>
    public DefinedNameCollection()
    {
        ShellFolders.Add((ushort)0x0000, ResourceStrings.DecodeString("guaiqjtephtbweat3bybwcfcu", 59079));
        ShellFolders.Add((ushort)0x0001, ResourceStrings.DecodeString("vuddv6jzuqi3aukabdkebaj2", 59737));
        ShellFolders.Add((ushort)0x0002, ResourceStrings.DecodeString("klwcdxutpzuact1beyapgagcv", 61918));
        ShellFolders.Add((ushort)0x0003, ResourceStrings.DecodeString("gk1zvto1scztuyzxtcye0fxxw", 61612));
        ShellFolders.Add((ushort)0x0004, ResourceStrings.DecodeString("wevxdozoozkp0qkqkkfcy1zdp", 63160));
        ShellFolders.Add((ushort)0x0005, ResourceStrings.DecodeString("odsnuvnoomkywuisdh0yaftkg", 57866));
        ShellFolders.Add((ushort)0x0006, ResourceStrings.DecodeString("mkvcsklmla3jrzsuxhehamj5k", 58481));
        ShellFolders.Add((ushort)0x0007, ResourceStrings.DecodeString("0q1nhtzvnuxvb3ezpirme0dol", 61913));
        ShellFolders.Add((ushort)0x0008, ResourceStrings.DecodeString("4bdmatulfvo3gumn4ybtoyfq2", 57474));
        ShellFolders.Add((ushort)0x0009, ResourceStrings.DecodeString("jk5vr0htswjbe0mrzvleqxts1", 58830));
        ShellFolders.Add((ushort)0x000A, ResourceStrings.DecodeString("rcxnadjxxgmxho4cjjczt5gmz", 62226));
        ShellFolders.Add((ushort)0x000B, ResourceStrings.DecodeString("a0sehs4rpkjmy53x4l1gbbzhz", 61349));
        ShellFolders.Add((ushort)0x000C, ResourceStrings.DecodeString("bwdtg4ln3r4hbioapruhnira0", 60468));
        ShellFolders.Add((ushort)0x000D, ResourceStrings.DecodeString("kxxnwmvpwxaktzsvslydrdg1s", 59675));
        ShellFolders.Add((ushort)0x000E, ResourceStrings.DecodeString("vfe1dynvcgahkdfmowvvulj3u", 62193));
        ShellFolders.Add((ushort)0x000F, ResourceStrings.DecodeString("wlyksc14hkazotqcs5g3iyq0j", 58860));
        ShellFolders.Add((ushort)0x0010, ResourceStrings.DecodeString("jbdxpn42d5bwvd2ailqd1n1nw", 63190));
        ShellFolders.Add((ushort)0x0011, ResourceStrings.DecodeString("v53otmdz0uizrkpei4ep2542w", 60483));
        ShellFolders.Add((ushort)0x0012, ResourceStrings.DecodeString("xnused5jvn1iqtu51nmmfefv2", 60901));
        ShellFolders.Add((ushort)0x0013, ResourceStrings.DecodeString("kynv5z2gbtpcp1igxsznnzazu", 59548));
        ShellFolders.Add((ushort)0x0014, ResourceStrings.DecodeString("bu4mh0hozqifidqjwgcsddwwm", 61802));
        ShellFolders.Add((ushort)0x0015, ResourceStrings.DecodeString("k5kilfrkv2geyiupwtidq4myu", 59213));
        ShellFolders.Add((ushort)0x0016, ResourceStrings.DecodeString("b2tcjxjpyzuhfsnls4iuj5jrg", 63586));
        ShellFolders.Add((ushort)0x0025, ResourceStrings.DecodeString("6w2baowaugakzqlgn5kamsuqh", 61207));
        ShellFolders.Add((ushort)0x0026, ResourceStrings.DecodeString("kro2x2heavjfir2n0ypawhq4x", 58947));
        ShellFolders.Add((ushort)0x0027, ResourceStrings.DecodeString("jaebd2rhtcohuezuvcrieskc0", 57359));
        ShellFolders.Add((ushort)0x0028, ResourceStrings.DecodeString("lija5wdkfnk3y56gvt0svdsjv", 57540));
        ShellFolders.Add((ushort)0x0029, ResourceStrings.DecodeString("oprtilpnkt4fzsmvpzyiwobwz", 60408));
        ShellFolders.Add((ushort)0x002A, ResourceStrings.DecodeString("zy0lohbm4an6bigt4fqnk4qec", 58709));
        ShellFolders.Add((ushort)0x002B, ResourceStrings.DecodeString("yhwlhdlgbgpbbgrkvt5zhmuf3", 61838));
        ShellFolders.Add((ushort)0x002C, ResourceStrings.DecodeString("k0pusmdk6cbfyba3vcblmaeej", 62369));
        ShellFolders.Add((ushort)0x002D, ResourceStrings.DecodeString("dsuo1s5iggocxi2pxb0ira0yd", 63299));
        ShellFolders.Add((ushort)0x002E, ResourceStrings.DecodeString("bbkgb0acefra4jrcfoy63fxol", 58594));
        ShellFolders.Add((ushort)0x002F, ResourceStrings.DecodeString("kksvzr5xvigy4bwiwtpx2wsva", 59804));
        ShellFolders.Add((ushort)0x0030, ResourceStrings.DecodeString("", 62010));
        ShellFolders.Add((ushort)0x0031, ResourceStrings.DecodeString("", 59539));
    }

    internal int Count
    {
        get
        {
            // Counts only the custom table, matching the index range accepted by GetKeyAt and
            // GetValueAt.
            return (customGuid.Count);
        }
    }

    /// <summary>
    /// sets a built-in string (key below 164) or a custom one
    /// </summary>
    /// <param name="key">key of the string</param>
    /// <param name="folderGuid">the string</param>
    internal void SetString(ushort key, string folderGuid)
    {
        // The SortedList indexer adds a missing key or overwrites an existing one, so a key never
        // appears twice in a table; a value set for 0x000E is stored but never returned by
        // GetString.
        if (key < 164)
        {
            ShellFolders[key] = folderGuid;
        }
        else
        {
            customGuid[key] = folderGuid;
        }
    }


    internal void SetKeyedString(NamedIndex Folder)
    {
        SetString(Folder.Index, Folder.Name);
    }

    internal void SetIdString(ShortNameRecord Folder)
    {
        SetString(Folder.NameLength, Folder.Name);
    }



    /// <summary>
    /// Will add the string to the custom list unless it is there already
    /// </summary>
    /// <param name="CSIDLPath">the string to be added</param>
    /// <returns>Key of the item</returns>
    public ushort AddString(string CSIDLPath)
    {
        // Linear search by value equality; when the same string is already stored, its existing
        // key is returned and nothing is added, so repeated calls with equal text give one key.
        int IndexOfValue = customGuid.IndexOfValue(CSIDLPath);
        ushort newCSIDLKey;
        if (IndexOfValue > -1)
        {
            newCSIDLKey = (ushort)customGuid.GetKey(IndexOfValue);
        }
        else
        {
            ushort prevKey;
            if (customGuid.Keys.Count > 0)
            {
                // The last key is the largest because SortedList keeps keys in ascending order;
                // for custom keys {164, 170} the new key is 171, an empty table starts at 164, and
                // a table holding only keys below 164 also restarts at 164.
                prevKey = (ushort)customGuid.GetKey(customGuid.Keys.Count - 1);
                if (prevKey < 164)
                {
                    prevKey = 164;
                }
                else
                {
                    prevKey += 1;
                }
            }
            else
            {
                prevKey = 164;
            }

            newCSIDLKey = prevKey;
            // Steps past any key already taken so that Add is not handed a duplicate key, which it
            // would reject with an exception.
            while (customGuid.IndexOfKey(newCSIDLKey) > -1)
            {
                newCSIDLKey += 1;
            }

            customGuid.Add(newCSIDLKey, CSIDLPath);

        }
        return newCSIDLKey;
    }

    /// <summary>
    /// Will fetch from custom list or usual list
    /// </summary>
    /// <param name="ID">key for value</param>
    /// <returns>value</returns>
    public string GetString(ushort ID)
    {
        string retValue;

        // This key bypasses both tables and follows the current culture on each call, for example
        // "M/d/yyyy" under en-US.
        if (ID == 0x000E)
        {
            return (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }


        // Built-in entries win over custom ones with the same key; a key found in neither table
        // yields null, since the non-generic SortedList indexer returns null for a missing key.
        if (ShellFolders.Contains(ID))
        {
            retValue = (string)ShellFolders[ID];
        }
        else
        {
            retValue = (string)customGuid[ID];
        }
        return retValue;
    }


    /// <summary>
    /// index counts from 0 in ascending key order within the custom table; an index outside 0 to
    /// Count - 1 throws ArgumentOutOfRangeException.
    /// </summary>
    internal ushort GetKeyAt(int index)
    {
        return (ushort)customGuid.GetKey(index);
    }

    internal string GetValueAt(int index)
    {
        return ((String)customGuid.GetByIndex(index));
    }

    internal bool ContainsId(ushort value)
    {
        return customGuid.ContainsKey(value);
    }

    /// <summary>
    /// Unlike GetString, this skips the built-in table and the 0x000E special case, and returns
    /// null when the key is absent.
    /// </summary>
    internal string LookupString(ushort key)
    {
        return ((string)customGuid[key]);
    }

}
