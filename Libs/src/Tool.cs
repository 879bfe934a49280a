/*
 * Static helpers that convert between bools, bytes, hex text and strings, compare byte arrays,
 * build opcodes and draw random values. No method keeps state, and each random helper makes a
 * fresh Random on every call.
 */
namespace Libs {
    using System;
    using System.Globalization;

    public class Tool {
        /// <summary>
        /// Any value of 1 or more is true, while zero and negatives are false, so -5 gives false.
        /// </summary>
        public static bool ParseBool(int data) {
            if (data < 1)
                return false;
            return true;
        }

        /// <summary>
        /// The text is lowered first, so "TRUE" and "1" give true. Every other text, including "0"
        /// and "false", gives false, and a null argument throws at ToLower.
        /// </summary>
        public static bool ParseBool(string data) {
            string val = data.ToLower();

            if (val == "1" || val == "true")
                return true;
            else if (val == "0" || val == "false")
                return false;
            else
                return false;
        }

        public static byte ParseByte(bool data) {
            if (data) return 1;
            return 0;
        }

        /// <summary>
        /// A length mismatch returns false before any byte is read. Otherwise the loop stops at the
        /// first differing byte, and two empty arrays compare equal.
        /// </summary>
        public static bool CompareArrays(byte[] arr1, byte[] arr2) {
            if (arr1.Length != arr2.Length)
                return false;

            bool equal = true;

            for (int i = 0; i < arr1.Length; i++)
                if (arr1[i] != arr2[i]) {
                    equal = false;
                    break;
                }

            return equal;
        }

        /// <summary>
        /// The header is shifted up by 10 bits, so header 2 with type 5 gives 5 + 2048 = 2053
        /// (0x0805). A header of 64 or more passes 16 bits, and the cast keeps only the low 16.
        /// </summary>
        public static UInt16 GetOpCode(byte header, byte type) {
            return (UInt16)(type + header * 1024);
        }

        /// <summary>
        /// Next excludes its upper bound, so min 1 and max 4 yield 1, 2 or 3. A min above max
        /// throws.
        /// </summary>
        public static UInt16 RandomUInt16(Int16 min, UInt16 max) {
            Random random = new Random(); //reuse this if you are generating many
            return (UInt16)random.Next(min, max);
        }

        /// <summary>
        /// Returns 0 to max-1. A max of 0 returns 0 and a negative max throws.
        /// </summary>
        public static UInt16 RandomUInt16(Int16 max) {
            Random random = new Random(); //reuse this if you are generating many
            return (UInt16)random.Next(0, max);
        }

        /// <summary>
        /// Next(0, 256) covers every byte value 0 to 255. A len of 0 gives an empty array and a
        /// negative len throws.
        /// </summary>
        public static byte[] RandomBytes(int len) {
            Random random = new Random(); //reuse this if you are generating many
            byte[] data = new byte[len];

            for (int i = 0; i < len; i++) {
                data[i] = (byte)random.Next(0, 256);
            }

            return data;
        }

        /// <summary>
        /// The text must be bare hex digits, so "1F" gives 31, while a "0x" prefix makes int.Parse
        /// throw.
        /// </summary>
        public static int ParseInt(string hex) {
            return int.Parse(hex, NumberStyles.HexNumber);
        }

        /// <summary>
        /// Same mapping as ParseByte: true gives 1 and false gives 0.
        /// </summary>
        public static Byte ToByte(Boolean b) {
            return (b ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Expects hex pairs split by single spaces, so "0A FF" gives {10, 255}. Doubled or
        /// trailing spaces leave empty tokens that make Byte.Parse throw.
        /// </summary>
        public static byte[] ToBytes(string hexs) {
            string[] tokens = hexs.Split(' ');
            byte[] data = new byte[tokens.Length];

            for (int i = 0; i < data.Length; i++)
                data[i] = Byte.Parse(tokens[i], NumberStyles.HexNumber);

            return data;
        }

        /// <summary>
        /// Pads to at least four uppercase digits, so 2053 gives "0x0805". Negative values print as
        /// eight two's-complement digits.
        /// </summary>
        public static string ToHexString(int data) {
            return "0x" + data.ToString("X4");
        }

        /// <summary>
        /// Writes each byte in decimal, not hex, followed by a space, so {8, 5} gives "8 5 " with a
        /// trailing space.
        /// </summary>
        public static string ToString(byte[] data) {
            string msg = String.Empty;

            for (int i = 0; i < data.Length; i++)
                msg += data[i] + " ";

            return msg;
        }

        public static string ToString(char[] data) {
            return new string(data);
        }

        /// <summary>
        /// Each byte becomes the char with the same code, from 0 to 255, without any text decoding.
        /// </summary>
        public static char[] ToChars(byte[] data) {
            char[] chars = new char[data.Length];

            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)data[i];

            return chars;
        }
    }
}
