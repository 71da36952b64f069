// Stand-in for the FreeType wrapper SharpFont (outside code that no served package provides): a 26.6 fixed
// point number (FreeType's pixel coordinates and metrics, 64 units to the pixel).
using System;

namespace SharpFont
{
    public struct Fixed26Dot6 : IEquatable<Fixed26Dot6>
    {
        private readonly int value;

        private Fixed26Dot6(int rawValue)
        {
            value = rawValue;
        }

        /// <summary>The raw 26.6 value.</summary>
        public int Value
        {
            get { return value; }
        }

        public static Fixed26Dot6 FromRawValue(int rawValue)
        {
            return new Fixed26Dot6(rawValue);
        }

        public static explicit operator Fixed26Dot6(int integer)
        {
            return new Fixed26Dot6(integer << 6);
        }

        public static explicit operator float(Fixed26Dot6 number)
        {
            return number.value / 64f;
        }

        public static explicit operator double(Fixed26Dot6 number)
        {
            return number.value / 64.0;
        }

        /// <summary>
        /// Only equality is defined here; SharpFont's Fixed26Dot6 also has arithmetic and ordering
        /// operators.
        /// </summary>
        public static bool operator ==(Fixed26Dot6 left, Fixed26Dot6 right)
        {
            return left.value == right.value;
        }

        public static bool operator !=(Fixed26Dot6 left, Fixed26Dot6 right)
        {
            return left.value != right.value;
        }

        public bool Equals(Fixed26Dot6 other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is Fixed26Dot6 && Equals((Fixed26Dot6)obj);
        }

        public override int GetHashCode()
        {
            return value;
        }

        public override string ToString()
        {
            return ((double)this).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
