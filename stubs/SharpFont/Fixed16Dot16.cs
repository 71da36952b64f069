// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): a 16.16 fixed
// point number (FreeType's FT_Fixed).
namespace SharpFont
{
    public struct Fixed16Dot16
    {
        private int value;

        /// <summary>The whole number as 16.16, e.g. 1 becomes 65536.</summary>
        public Fixed16Dot16(int integer)
        {
            value = integer << 16;
        }

        /// <summary>The raw 16.16 value.</summary>
        public int Value
        {
            get { return value; }
        }

        public static Fixed16Dot16 FromRawValue(int rawValue)
        {
            Fixed16Dot16 number = default(Fixed16Dot16);
            number.value = rawValue;
            return number;
        }

        public float ToSingle()
        {
            return value / 65536f;
        }

        public override string ToString()
        {
            return ToSingle().ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
