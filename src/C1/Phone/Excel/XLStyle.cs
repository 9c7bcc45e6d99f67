using System;
using System.Text;
using System.Windows.Media;

namespace C1.Phone.Excel
{
    /// <summary>
    /// Represents the look of a cell: its back colour and number format.
    /// </summary>
    public class XLStyle
    {
        #region ** fields
        private Color _backColor = Color.FromArgb(0, 255, 255, 255);
        private string _format;
        internal bool _isDateFormat;
        #endregion

        #region ** ctor
        /// <summary>
        /// Initializes a new style for cells of a book.
        /// </summary>
        public XLStyle(C1XLBook book)
        {
        }
        #endregion

        #region ** object model
        /// <summary>
        /// Gets or sets the back colour of the cell, drawn as a solid fill (alpha 0 for none).
        /// </summary>
        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }
        /// <summary>
        /// Gets or sets the Excel number format (e.g. "0.00", "m/d/yyyy"); null or "General" for none.
        /// </summary>
        public string Format
        {
            get { return _format; }
            set
            {
                _format = value;
                _isDateFormat = IsDateFormat(value);
            }
        }
        #endregion

        #region ** formats
        // the formats Excel knows by number (ECMA-376 18.8.30), by their index
        internal static readonly string[] _builtInFormats = (
            "General|0|0.00|#,##0|#,##0.00|||||0%|0.00%|0.00E+00|# ?/?|# ??/??|m/d/yyyy|d-mmm-yy|d-mmm|mmm-yy|" +
            "h:mm AM/PM|h:mm:ss AM/PM|h:mm|h:mm:ss|m/d/yyyy h:mm|||||||||||||||" +
            "#,##0 ;(#,##0)|#,##0 ;[Red](#,##0)|#,##0.00;(#,##0.00)|#,##0.00;[Red](#,##0.00)|||||" +
            "mm:ss|[h]:mm:ss|mmss.0|##0.0E+0|@").Split('|');

        private static bool IsDateFormat(string fmt)
        {
            if (string.IsNullOrEmpty(fmt))
            {
                return false;
            }
            bool quoted = false, bracket = false;
            for (int i = 0; i < fmt.Length; i++)
            {
                char c = fmt[i];
                if (c == '"') quoted = !quoted;
                else if (quoted) continue;
                else if (c == '\\' || c == '_' || c == '*') i++;
                else if (c == '[') bracket = true;
                else if (c == ']') bracket = false;
                else if (bracket) continue;
                else if ("dmyhsDMYHS".IndexOf(c) > -1) return true;
            }
            return false;
        }

        /// <summary>
        /// Translates an Excel number format into a .NET format string for numbers and dates.
        /// </summary>
        public static string FormatXLToDotNet(string fmt)
        {
            if (string.IsNullOrEmpty(fmt) || fmt == "@" || string.Equals(fmt, "General", StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }
            bool date = IsDateFormat(fmt);
            bool ampm = date && (fmt.IndexOf("AM/PM", StringComparison.OrdinalIgnoreCase) > -1 || fmt.IndexOf("A/P", StringComparison.OrdinalIgnoreCase) > -1);
            StringBuilder sb = new StringBuilder();
            bool lastWasHour = false;
            for (int i = 0; i < fmt.Length; i++)
            {
                char c = fmt[i];
                if (c == '"')
                {
                    int end = fmt.IndexOf('"', i + 1);
                    if (end < 0) end = fmt.Length - 1;
                    sb.Append(fmt, i, end - i + 1);
                    i = end;
                }
                else if (c == '\\' && i + 1 < fmt.Length)
                {
                    sb.Append(fmt, i, 2);
                    i++;
                }
                else if (c == '_')
                {
                    sb.Append(' ');
                    i++;
                }
                else if (c == '*')
                {
                    i++;
                }
                else if (c == '[')
                {
                    // colours, conditions and locales are dropped; [h] [m] [s] stay as plain parts
                    int end = fmt.IndexOf(']', i);
                    if (end < 0) break;
                    string s = fmt.Substring(i + 1, end - i - 1).ToLowerInvariant();
                    if (s.Length > 0 && s.Trim('h', 'm', 's').Length == 0)
                    {
                        fmt = fmt.Substring(0, i) + s + fmt.Substring(end + 1);
                        i--;
                    }
                    else
                    {
                        i = end;
                    }
                }
                else if (!date)
                {
                    sb.Append(c);
                }
                else if (string.Compare(fmt, i, "AM/PM", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    sb.Append("tt");
                    i += 4;
                }
                else if (string.Compare(fmt, i, "A/P", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    sb.Append('t');
                    i += 2;
                }
                else
                {
                    int n = 1;
                    char l = char.ToLowerInvariant(c);
                    while (i + n < fmt.Length && char.ToLowerInvariant(fmt[i + n]) == l) n++;
                    switch (l)
                    {
                        case 'y': sb.Append(n <= 2 ? "yy" : "yyyy"); break;
                        case 'd': sb.Append('d', Math.Min(n, 4)); break;
                        case 'h': sb.Append(ampm ? 'h' : 'H', Math.Min(n, 2)); break;
                        case 's': sb.Append('s', Math.Min(n, 2)); break;
                        case 'm':
                            // m is the minute after an hour or before a second, else the month
                            string rest = fmt.Substring(i + n).TrimStart(' ', ':', '.');
                            bool minute = n <= 2 && (lastWasHour || rest.StartsWith("s", StringComparison.OrdinalIgnoreCase));
                            sb.Append(minute ? 'm' : 'M', Math.Min(n, 4));
                            break;
                        case '0':
                            sb.Append('f', n);
                            break;
                        default:
                            if (char.IsLetter(c)) sb.Append('\\');
                            sb.Append(c, n);
                            break;
                    }
                    if (char.IsLetter(c)) lastWasHour = l == 'h';
                    i += n - 1;
                }
            }
            // a single character of a date format would be read as a standard .NET format; for numbers % is the percent sign
            return date && sb.Length == 1 ? "%" + sb : sb.ToString();
        }
        #endregion

        #region ** colours
        // Excel's default palette for colour indices 8 to 63; 0 to 7 repeat the first eight
        private static readonly int[] _palette =
        {
            0x000000, 0xFFFFFF, 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0xFF00FF, 0x00FFFF,
            0x800000, 0x008000, 0x000080, 0x808000, 0x800080, 0x008080, 0xC0C0C0, 0x808080,
            0x9999FF, 0x993366, 0xFFFFCC, 0xCCFFFF, 0x660066, 0xFF8080, 0x0066CC, 0xCCCCFF,
            0x000080, 0xFF00FF, 0xFFFF00, 0x00FFFF, 0x800080, 0x800000, 0x008080, 0x0000FF,
            0x00CCFF, 0xCCFFFF, 0xCCFFCC, 0xFFFF99, 0x99CCFF, 0xFF99CC, 0xCC99FF, 0xFFCC99,
            0x3366FF, 0x33CCCC, 0x99CC00, 0xFFCC00, 0xFF9900, 0xFF6600, 0x666699, 0x969696,
            0x003366, 0x339966, 0x003300, 0x333300, 0x993300, 0x993366, 0x333399, 0x333333,
        };
        /// <summary>
        /// Gets the colour of an index of the default palette (64 is the window text colour, 65 the window background).
        /// </summary>
        public static Color ColorFromIndex(short index)
        {
            int rgb = index < 8 && index >= 0 ? _palette[index] : index < 64 ? _palette[index - 8] : index == 65 ? 0xFFFFFF : 0;
            return Color.FromArgb(255, (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
        }
        /// <summary>
        /// Gets the index of the nearest colour of the default palette.
        /// </summary>
        public static short IndexFromColor(Color color)
        {
            int best = 0, bestDist = int.MaxValue;
            for (int i = 0; i < _palette.Length; i++)
            {
                int dr = color.R - ((_palette[i] >> 16) & 0xFF), dg = color.G - ((_palette[i] >> 8) & 0xFF), db = color.B - (_palette[i] & 0xFF);
                int dist = dr * dr + dg * dg + db * db;
                if (dist < bestDist)
                {
                    best = i;
                    bestDist = dist;
                }
            }
            return (short)(best + 8);
        }
        #endregion
    }
}
