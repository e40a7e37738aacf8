/*
 * String extensions that measure text in a width where characters up to 255 count as 1 and all
 * others as 2, and that use this width to split and pad text. They also cover numeric and date
 * parsing, quote replacement, character-width conversion and conditional appending of SQL text.
 * Length computes the width, and Split and the three Pad methods rely on it, so a character above
 * 255 takes two columns. Split cuts at the width limit but backs up rather than break a run of
 * Latin letters or of digits and dots.
 */
using System.Collections.Generic;

namespace Mirovik.Pelvodex.Excelbehavior
{
    public static class StringUtil
    {
        public static bool IsNumeric(this string str)
        {
            decimal d;
            // Uses current-culture decimal parsing, so thousands separators and surrounding spaces
            // are accepted; null returns false.
            return decimal.TryParse(str, out d);
        }

        public static string EscapeSepcChar(this string str)
        {
            if (str == null) return null;

            // Quotes become typographic quote characters and line breaks become spaces, so the
            // result stays on one line.
            return str.Replace("\"", "”").Replace("'", "’").Replace('\r',' ').Replace('\n', ' ');
        }

        /// <summary>
        /// Parses with the current culture; null, empty or unparsable input gives null rather than
        /// an exception.
        /// </summary>
        public static System.DateTime? ToDateTime(this string source)
        {
            System.DateTime dt = System.DateTime.Now;
            if (System.DateTime.TryParse(source, out dt))
                return dt;

            return null;
        }

        /// <summary>
        ///     按字节长度切分字符串 可防止单词或数字被切分的情况发生
        /// </summary>
        /// <param name="source">源字符串</param>
        /// <param name="subLength">子字符串字节长度</param>
        /// <returns></returns>
        public static List<string> Split(this string source, int subLength)
        {
            var lst = new List<string>();

            int start = 0, width = 0;
            for (var i = 0; i < source.Length; i++)
            {
                // Width grows by the same 1-or-2 rule as Length.
                width += source[i] <= 255 ? 1 : 2;
                if (width >= subLength)
                {
                    int end = i;
                    // Example with subLength 5 on "ab cdefg": at i=4 ('d') the next char is a
                    // letter, so end backs up to the space at 2, giving "ab "; the next chunk is
                    // "cdefg".
                    if (IsChar(source[i]) && i < source.Length - 1 &&
                        IsChar(source[i + 1]))
                    {
                        while (IsChar(source[end]))
                        {
                            end--;
                            if (end <= start) break;
                        }
                    }
                    else if (IsNumberChar(source[i]) &&
                             i < source.Length - 1 &&
                             IsNumberChar(source[i + 1]))
                    {
                        while (IsNumberChar(source[end]))
                        {
                            end--;
                            if (end <= start) break;
                        }
                    }
                    else if (source[i] > 255 &&
                             Length(source.Substring(start, i - start + 1)) >
                             subLength)
                    {
                        //汉字,且长度超过设定值
                        end -= 1;
                    }

                    // When backing up reaches start, the run has no earlier break, so the cut
                    // falls back to i.
                    end = end <= start ? i : end;
                    lst.Add(source.Substring(start, end - start + 1));
                    start = end + 1;
                    // Characters between the new start and i carry into the next chunk, so width
                    // restarts at their width rather than at zero.
                    width = Length(source.Substring(start, i - start + 1));
                }
            }

            // The remaining text, narrower than subLength, becomes the last chunk; an empty source
            // gives an empty list.
            if (start < source.Length) lst.Add(source.Substring(start));
            return lst;
        }

        public static bool IsNumberChar(this char c)
        {
            // Dots count as number characters, so Split keeps a value such as 3.14 together.
            return char.IsDigit(c) || c == '.';
        }

        public static bool IsChar(this char c)
        {
            // True only for ASCII A–Z (65–90) and a–z (97–122); digits and accented letters are
            // false.
            return !(c < 65 || c > 90) || !(c < 97 || c > 122);
        }

        /// <summary>
        /// Space 32 becomes 12288 and every other char below 127 shifts up by 65248, so 'A' (65)
        /// becomes 65313; chars from 127 up are unchanged.
        /// </summary>
        public static string ToSBC(this string input)
        {
            var array = input.ToCharArray();
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == 32)
                {
                    array[i] = (char)12288;
                }
                else if (array[i] < 127)
                    array[i] = (char)(array[i] + 65248);
            }

            return new string(array);
        }

        /// <summary>
        /// Undoes ToSBC for 12288 and for chars 65281 to 65374, so 65313 returns to 65.
        /// </summary>
        public static string ToDBC(this string input)
        {
            var array = input.ToCharArray();
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == 12288)
                {
                    array[i] = (char)32;
                    continue;
                }

                if (array[i] > 65280 && array[i] < 65375)
                    array[i] = (char)(array[i] - 65248);
            }
            return new string(array);
        }

        /// <summary>
        /// Appends predicate only when condition holds, so a query can be built by chained calls.
        /// </summary>
        public static string Join(this string sql, bool condition, string predicate)
        {
            return condition ? sql + predicate : sql;
        }

        public static string Join(this string sql, bool condition, string predicate, params object[] values)
        {
            // The values are inserted into predicate by string.Format exactly as they are.
            return condition ? sql + string.Format(predicate, values) : sql;
        }

        public static int Length(this string source)
        {
            int len = 0;
            for (int i = 0; i < source.Length; i++)
            {
                len += source[i] <= 255 ? 1 : 2;
            }
            return len;
        }

        public static string PadMiddleExt(this string source, int width)
        {
            // The offset uses Length, so a wide char counts as two columns; text already at least
            // width wide is returned unchanged, never truncated.
            int iOffset = width - Length(source);

            string str = source;
            if (iOffset > 0)
            {
                // The odd extra space goes on the left: width 6 for "abc" gives an offset of 3,
                // two spaces before and one after.
                str = string.Format("{0}{1}{2}", new string(' ', iOffset - (iOffset / 2)), source, new string(' ', iOffset / 2));
            }

            return str;
        }

        public static string PadRightExt(this string source, int width)
        {
            int iOffset = width - Length(source);

            string str = source;
            if (iOffset > 0)
            {
                str = source + new string(' ', iOffset);
            }

            return str;
        }

        public static string PadLeftExt(this string source, int width)
        {
            int iOffset = width - Length(source);

            string str = source;
            if (iOffset > 0)
            {
                str = new string(' ', iOffset) + source;
            }

            return str;
        }
    }
}
