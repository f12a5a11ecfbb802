/*
 * Formats bytes as uppercase two-digit hex after an optional lead text, separating bytes with
 * spaces, for log lines.
 */
using System.Linq;
using System.Text;

namespace SOLNOTEC.Support
{
    public static class SOLNOTECDump
    {
        public static string Hex(string lead, string data)
        {
            return Hex(lead, SOLNOTECCopy.StringToBytes(data));
        }

        public static string Hex(string lead, byte[] data)
        {
            if (lead == null)
            {
                lead = string.Empty;
            }
            if (data == null || data.Length == 0)
            {
                return lead;
            }
            // After each 20 bytes the literal text \x0D\x0A is written instead of a space. For
            // example, 21 bytes give 20 codes, the marker, then one more code.
            int lines = (data.Length + 20 - 1) / 20;
            StringBuilder sb = new StringBuilder(lead.Length + (data.Length * 3) + (lines * 2));
            sb.Append(lead);

            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0)
                {
                    if (i % 20 == 0)
                        sb.Append("\\x0D\\x0A");
                    else
                        sb.Append(' ');
                }
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
