/// <summary>
/// Builds a new dictionary holding clones of eight fixed keys from source, whatever their value
/// type. Absent keys and all other entries are left out.
/// </summary>
internal class OptionsCopier
{
    internal static PdfDictionary2 CopyOptions(PdfDictionary2 source)

    {

        PdfDictionary2 toReturn = new PdfDictionary2();

        string[] array = new string[]

            {

                "/V",

                "/StemH",

                "/Type",

                "/Flags",

                "/ItalicAngle",

                "/Length2",

                "/Length3",

                "/FontFile2"

            };

        for (int i = 0; i < array.Length; i++)

        {

            PdfObject value = source[array[i]];

            if (value != null)

            {

                toReturn.Set(array[i], value.Clone());

            }

        }

        return toReturn;

    }

}
