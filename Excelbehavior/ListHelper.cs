/*
 * Extension methods that join a sequence's items into one string. ToString takes a caller-chosen
 * separator, and ToSQLList builds a comma-separated list of single-quoted values with embedded
 * quotes doubled. Both return an empty string for a null or empty sequence. Both write a separator
 * after every item and then remove the final one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Excelbehavior
{
    /// <summary>
    /// 瀵筶logegner涓殑list杩涜鎵╁睍鍜岃緟鍔╁嚱鏁
    /// </summary>
    public static class ListHelper
    {
        /// <summary>
        /// 灏嗕互瀛楃隰绡at琛ㄧず鐨処List杞寲涓哄瓧绗︿覆
        /// </summary>
        public static string ToString<T>(this IEnumerable<T> list, string spliter)
        {
            if (list == null || list.Count() == 0) return string.Empty;
            var rtnStr = new StringBuilder();
            foreach (var item in list)
            {
                rtnStr.AppendFormat("{0}{1}", item.ToString(), spliter);
            }
            // Example: items 1 and 2 with spliter ", " build "1, 2, ", and the removal leaves "1,
            // 2".
            return rtnStr.Remove(rtnStr.Length - spliter.Length, spliter.Length).ToString();//鍘诲笜
        }
        /// <summary>
        /// 灏嗕互瀛楃隰绡at琛ㄧず鐨処List杞寲涓哄瓧绗︿覆
        /// </summary>
        public static string ToSQLList<T>(this IEnumerable<T> list)
        {
            if (list == null || list.Count() == 0) return string.Empty;
            var rtnStr = new StringBuilder();
            foreach (var item in list)
            {
                // Example: O'Brien is written as 'O''Brien', so a list of a and O'Brien yields
                // 'a','O''Brien' once the trailing comma is cut.
                rtnStr.AppendFormat("'{0}',", item.ToString().Replace("'", "''"));
            }
            return rtnStr.Remove(rtnStr.Length - 1, 1).ToString();
        }
    }
}
