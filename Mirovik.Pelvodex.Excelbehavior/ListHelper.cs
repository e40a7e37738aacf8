/*
 * Joins any sequence into one string from each element's ToString, either with a custom separator
 * or as a comma-separated list of single-quoted values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Mirovik.Pelvodex.Excelbehavior
{
    public static class ListHelper
    {
        public static string ToString<T>(this IEnumerable<T> list, string spliter)
        {
            if (list == null || list.Count() == 0) return string.Empty;

            StringBuilder result = new StringBuilder();
            foreach (T t in list)
            {
                result.AppendFormat("{0}{1}", t.ToString(), spliter);
            }

            // Drops the separator appended after the last item; for [1,2] with ", " the buffer "1,
            // 2, " becomes "1, 2".
            return result.Remove(result.Length - spliter.Length, spliter.Length).ToString();
        }
        public static string ToSQLList<T>(this IEnumerable<T> list)
        {
            if (list == null || list.Count() == 0) return string.Empty;

            StringBuilder result = new StringBuilder();
            foreach (T t in list)
            {
                // Doubles each single quote inside a value, so it's becomes 'it''s'; the final
                // Remove drops the trailing comma.
                result.AppendFormat("'{0}',", t.ToString().Replace("'", "''"));
            }

            return result.Remove(result.Length - 1, 1).ToString();
        }
    }
}
