/*
 * Converts between strings and bytes one character per byte, and expands \xHH escapes so
 * configured serial strings can carry control characters. BytesToString and StringToBytes pair up
 * for characters 0 to 255, and a null input gives an empty result.
 */
using System.Linq;
using System.Text;

namespace SOLNOTEC.Support
{
    public static class SOLNOTECCopy
    {
        public static string BytesToString(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            char[] buffer = new char[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                buffer[i] = (char)data[i];
            }
            return new string(buffer);
        }

        public static byte[] StringToBytes(string data)
        {
            if (data == null)
            {
                return new byte[0];
            }
            byte[] str = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // The cast keeps only the low eight bits, so a character above 255 does not
                // round-trip.
                str[i] = (byte)data[i];
            }
            return str;
        }

        public static string ToBinaryString(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(input.Length);
            for (int i = 0; i < input.Length; i++)
            {
                // Two characters must follow \x; a short escape or one with non-hex digits, such
                // as \xG1, is copied as written. Example: \x0D becomes character 13.
                if (input[i] == '\\' && i + 3 < input.Length && input[i + 1] == 'x')
                {
                    int high = HexValue(input[i + 2]);
                    int low = HexValue(input[i + 3]);
                    if (high >= 0 && low >= 0)
                    {
                        sb.Append((char)((high << 4) | low));
                        i += 3;
                        continue;
                    }
                }
                sb.Append(input[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns -1 for a non-hex character, and the caller then keeps the text unchanged.
        /// </summary>
        private static int HexValue(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }
            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }
            return -1;
        }
    }
}
