// Stand-in for the big-number class the game uses: an immutable class wrapping the framework's BigInteger struct.
extern alias FrameworkNumerics;

using System;
using System.Text;
using Big = FrameworkNumerics::System.Numerics.BigInteger;

namespace System.Numerics
{
    /// <summary>
    /// Because this is a class, a value can be null here, and == treats two nulls as equal. The
    /// framework BigInteger it wraps is a struct and is never null.
    /// </summary>
    public sealed class BigInteger
    {
        private static readonly string[] FirstSuffixes = { "", "K", "M", "B", "T" };

        private readonly Big _value;

        public static BigInteger Zero { get; } = new BigInteger();

        public BigInteger() : this(Big.Zero)
        {
        }

        public BigInteger(int value) : this(new Big(value))
        {
        }

        public BigInteger(long value) : this(new Big(value))
        {
        }

        public BigInteger(ulong value) : this(new Big(value))
        {
        }

        // Little-endian 32-bit words of the two's complement form, as written by ToUIntArray.
        public BigInteger(uint[] words)
        {
            byte[] bytes = new byte[words.Length * 4];
            Buffer.BlockCopy(words, 0, bytes, 0, bytes.Length);
            if (!BitConverter.IsLittleEndian)
            {
                for (int i = 0; i < bytes.Length; i += 4)
                {
                    Array.Reverse(bytes, i, 4);
                }
            }
            _value = new Big(bytes);
        }

        private BigInteger(Big value)
        {
            _value = value;
        }

        public uint[] ToUIntArray()
        {
            byte[] bytes = _value.ToByteArray();
            byte fill = _value.Sign < 0 ? (byte)0xFF : (byte)0;
            uint[] words = new uint[(bytes.Length + 3) / 4];
            for (int i = 0; i < words.Length * 4; i++)
            {
                uint b = i < bytes.Length ? bytes[i] : fill;
                words[i / 4] |= b << (8 * (i % 4));
            }
            return words;
        }

        public static BigInteger operator +(BigInteger a, BigInteger b) => new BigInteger(a._value + b._value);
        public static BigInteger operator -(BigInteger a, BigInteger b) => new BigInteger(a._value - b._value);
        public static BigInteger operator *(BigInteger a, BigInteger b) => new BigInteger(a._value * b._value);
        public static BigInteger operator /(BigInteger a, BigInteger b) => new BigInteger(a._value / b._value);
        public static BigInteger operator -(BigInteger a) => new BigInteger(-a._value);
        public static BigInteger operator *(double a, BigInteger b) => Multiply(a, b);

        public static bool operator <(BigInteger a, BigInteger b) => a._value < b._value;
        public static bool operator >(BigInteger a, BigInteger b) => a._value > b._value;
        public static bool operator <=(BigInteger a, BigInteger b) => a._value <= b._value;
        public static bool operator >=(BigInteger a, BigInteger b) => a._value >= b._value;

        public static bool operator ==(BigInteger a, BigInteger b)
        {
            if (a is null || b is null)
            {
                return a is null && b is null;
            }
            return a._value == b._value;
        }

        public static bool operator !=(BigInteger a, BigInteger b) => !(a == b);

        public override bool Equals(object obj) => obj is BigInteger other && _value == other._value;

        public override int GetHashCode() => _value.GetHashCode();

        public static implicit operator BigInteger(int value) => new BigInteger(value);
        public static implicit operator BigInteger(long value) => new BigInteger(value);
        public static implicit operator BigInteger(uint value) => new BigInteger((ulong)value);
        public static implicit operator BigInteger(ulong value) => new BigInteger(value);
        public static explicit operator double(BigInteger value) => (double)value._value;

        // floor(value ^ exponent), computed exactly from the float's binary value.
        public static BigInteger Pow(float value, BigInteger exponent)
        {
            Decompose(value, out Big mantissa, out int binaryExponent);
            int n = (int)exponent._value;
            return new BigInteger(FloorTimesPowerOfTwo(Big.Pow(mantissa, n), (long)binaryExponent * n));
        }

        public static BigInteger Pow(BigInteger value, BigInteger exponent)
        {
            return new BigInteger(Big.Pow(value._value, (int)exponent._value));
        }

        // floor(value * b), computed exactly from the double's binary value.
        public static BigInteger Multiply(double value, BigInteger b)
        {
            Decompose(value, out Big mantissa, out int binaryExponent);
            return new BigInteger(FloorTimesPowerOfTwo(mantissa * b._value, binaryExponent));
        }

        public static float Normalize(BigInteger value, BigInteger max)
        {
            long bits = Math.Max(value._value.GetBitLength(), max._value.GetBitLength());
            int shift = (int)Math.Max(0, bits - 1000);
            return (float)((double)(value._value >> shift) / (double)(max._value >> shift));
        }

        public string FormatWithSuffix()
        {
            if (_value.Sign < 0)
            {
                return "-" + new BigInteger(-_value).FormatWithSuffix();
            }
            string digits = _value.ToString();
            if (digits.Length <= 3)
            {
                return digits;
            }
            int group = (digits.Length - 1) / 3;
            int integerDigits = digits.Length - 3 * group;
            string number = digits.Substring(0, integerDigits);
            string fraction = digits.Substring(integerDigits, 3 - integerDigits).TrimEnd('0');
            if (fraction.Length > 0)
            {
                number += "." + fraction;
            }
            return number + Suffix(group);
        }

        public override string ToString() => _value.ToString();

        // K, M, B, T, then two or more letters: aa, ab, ..., az, ba, ...
        private static string Suffix(int group)
        {
            if (group < FirstSuffixes.Length)
            {
                return FirstSuffixes[group];
            }
            int index = group - FirstSuffixes.Length;
            StringBuilder letters = new StringBuilder();
            do
            {
                letters.Insert(0, (char)('a' + index % 26));
                index /= 26;
            }
            while (index > 0);
            return letters.ToString().PadLeft(2, 'a');
        }

        // Writes a finite double exactly as mantissa * 2^binaryExponent.
        private static void Decompose(double value, out Big mantissa, out int binaryExponent)
        {
            long bits = BitConverter.DoubleToInt64Bits(value);
            int exponentField = (int)((bits >> 52) & 0x7FF);
            long fraction = bits & 0xFFFFFFFFFFFFFL;
            if (exponentField == 0)
            {
                binaryExponent = -1074;
            }
            else
            {
                fraction |= 1L << 52;
                binaryExponent = exponentField - 1075;
            }
            while (fraction != 0 && (fraction & 1) == 0)
            {
                fraction >>= 1;
                binaryExponent++;
            }
            mantissa = bits < 0 ? -new Big(fraction) : new Big(fraction);
        }

        // floor(numerator * 2^power); the framework's right shift rounds toward negative infinity.
        private static Big FloorTimesPowerOfTwo(Big numerator, long power)
        {
            return power >= 0 ? numerator << (int)power : numerator >> (int)(-power);
        }
    }
}
