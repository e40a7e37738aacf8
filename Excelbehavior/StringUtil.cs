/*
 * Provides string helpers built around a display width in which characters above 255 count as 2
 * and all others as 1. Length measures that width, the Pad methods pad to it, and Split cuts text
 * into chunks of that width without breaking runs of Latin letters or numbers. The rest convert
 * between half-width and full-width forms, escape quotes and line breaks, parse numbers and dates,
 * and conditionally append SQL fragments.
 */
using System.Collections.Generic;
using System;

namespace Excelbehavior
{
    public static class StringUtil
    {
        public static bool IsNumeric(this string str)
        {
            decimal result;
            return decimal.TryParse(str, out result);
        }

        /// <summary>
        /// Double and single quotes become typographic quote characters, and carriage returns and
        /// line feeds become spaces, so the result stays on one line. Null returns null.
        /// </summary>
        public static string EscapeSepcChar(this string str)
        {
            if (str == null)
                return null;

            return str.Replace("\"", "”")
                .Replace("'", "’")
                .Replace('\r', ' ')
                .Replace('\n', ' ');
        }

        public static DateTime? ToDateTime(this string source)
        {
            DateTime result = DateTime.Now;
            if (DateTime.TryParse(source, out result))
                return result;

            return null;
        }

        /// <summary>
        /// Cuts the text once the running width reaches subLength, backing the cut up to the start
        /// of a letter or number run when the run continues past it. For example, "ab cdef" with
        /// subLength 5 hits the limit at "d", backs up to the space, and gives "ab " and "cdef".
        /// </summary>
        public static List<string> Split(this string source, int subLength)
        {
            List<string> result = new List<string>();
            int start = 0, width = 0;
            for (int j = 0; j < source.Length; j++)
            {
                width += source[j] <= 255 ? 1 : 2;
                if (width >= subLength)
                {
                    int end = j;
                    // A run counts as continuing only when the next character is of the same kind.
                    // A run ending exactly at j is cut there.
                    if (IsChar(source[j]) && j < source.Length - 1 && IsChar(source[j + 1]))
                    {
                        while (IsChar(source[end]))
                        {
                            end--;
                            if (end <= start)
                                break;
                        }
                    }
                    else if (IsNumberChar(source[j]) && j < source.Length - 1 && IsNumberChar(source[j + 1]))
                    {
                        while (IsNumberChar(source[end]))
                        {
                            end--;
                            if (end <= start)
                                break;
                        }
                    }
                    else if (source[j] > 255 && (source.Substring(start, j - start + 1).Length() > subLength))
                    {
                        end--;
                    }

                    // If backing up reached the chunk start, the run is longer than a chunk, so it
                    // is cut at j instead.
                    end = end <= start ? j : end;
                    result.Add(source.Substring(start, end - start + 1));

                    start = end + 1;
                    // The next chunk starts with the width of the characters carried over from the
                    // back-up, which is 0 when nothing was carried.
                    width = source.Substring(start, j - start + 1).Length();
                }
            }


            // Whatever follows the last cut, including a chunk shorter than subLength, becomes the
            // final entry.
            if (start < source.Length)
            {
                result.Add(source.Substring(start));
            }

            return result;
        }

        public static bool IsNumberChar(this char c)
        {
            return char.IsDigit(c) || c == '.';
        }

        public static bool IsChar(this char c)
        {
            return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
        }

        /// <summary>
        /// A space becomes the full-width space U+3000. Every other character below 127 is shifted
        /// up by 65248; for example, 'A' (65) becomes 65313.
        /// </summary>
        public static string ToSBC(this string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == ' ')
                {
                    c[i] = '\u3000';
                }
                else if (c[i] < 127)
                    c[i] = (char)(c[i] + 65248);
            }
            return new string(c);
        }


        /// <summary>
        /// This reverses ToSBC. 12288 becomes a space, and only 65281 to 65374 are shifted down by
        /// 65248.
        /// </summary>
        public static string ToDBC(this string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }

        /// <summary>
        /// Appends predicate only when condition holds, so a query can be built in one chained
        /// expression.
        /// </summary>
        public static string Join(this string sql, bool condition, string predicate)
        {
            return condition ? sql + predicate : sql;
        }

        /// <summary>
        /// The predicate is a format string, filled with values only when it is appended.
        /// </summary>
        public static string Join(this string sql, bool condition, string predicate, params object[] values)
        {
            return condition ? sql + string.Format(predicate, values) : sql;
        }

        /// <summary>
        /// For example, "ab中" measures 4.
        /// </summary>
        public static int Length(this string source)
        {
            int length = 0;
            for (int i = 0; i < source.Length; i++)
            {
                length += (source[i] <= 255) ? 1 : 2;
            }
            return length;
        }

        public static string PadMiddleExt(this string source, int width)
        {
            int delta = width - source.Length();
            string result = source;
            if (delta > 0)
            {
                // Left pad is the larger half; delta 5 gives 3 spaces, then source, then 2 spaces.
                result = string.Format("{0}{1}{2}", new string(' ', delta - delta / 2), source, new string(' ', delta / 2));
            }
            return result;
        }

        /// <summary>
        /// Text that is already at least width wide is returned unchanged, never truncated. The
        /// same holds for the other Pad methods.
        /// </summary>
        public static string PadRightExt(this string source, int width)
        {
            int delta = width - source.Length();
            string result = source;
            if (delta > 0)
            {
                result = source + new string(' ', delta);
            }
            return result;
        }

        public static string PadLeftExt(this string source, int width)
        {
            int delta = width - source.Length();
            string result = source;
            if (delta > 0)
            {
                result = new string(' ', delta) + source;
            }
            return result;
        }

    }
}
