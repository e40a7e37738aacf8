/*
 * Reflection and serialization helpers callable as extension methods on any object. They read or
 * write a property by name, turn a list into DataContract XML and back, and copy state between
 * instances either through public properties or through instance fields. Copy and CopyByField
 * create a new instance with the parameterless constructor and fill it through CopyForm or
 * CopyByFieldForm, so each pair shares the same skip rules. TryMultiTimes runs a callback a fixed
 * number of times.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Xml;
using System.Collections;

namespace Excelbehavior
{
    public static class ObjectHelper
    {
        /// <summary>
        /// 杩斿洖鎸囧畾灞炴€х殑鍊
        /// </summary>
        public static object GetProperty<T>(this T targetObject, string propertyName)
        {
            // The lookup uses the runtime type rather than T, so a public property declared only
            // on a derived class is still found; the name match is case-sensitive.
            PropertyInfo targetProperty = targetObject.GetType().GetProperty(propertyName);
            return targetProperty.GetValue(targetObject, null);
        }
        /// <summary>
        /// 璁剧疆鎸囧畾灞炴€х殑鍊
        /// </summary>
        public static void SetProperty<T>(this T targetObject, string propertyName, object value)
        {
            PropertyInfo targetProperty = targetObject.GetType().GetProperty(propertyName);
            targetProperty.SetValue(targetObject, value, null);
        }
        /// <summary>
        /// 灏嗙被鍨嬩负 鍏ㄩ儴shuchu xml
        /// </summary>
        public static String ToXml(this IList sourceObjectList)
        {
            var serializer = new DataContractSerializer(sourceObjectList.GetType());
            var sb = new StringBuilder();
            using (var w = XmlWriter.Create(sb))
            {
                serializer.WriteObject(w, sourceObjectList);
            }
            // The writer has been disposed at this point, so all of its buffered output is already
            // in the builder.
            return sb.ToString();
        }
        /// <summary>
        /// 灏噟ml杞寲涓簂ist.涓绘寫璀﹀憡, 鑻ヨ浆宓屽朰蹇涘ぇ, 鍒欒嫳涓跨┖鍒楄〃
        /// </summary>
        public static List<T> ToEntityList<T>(this string xmlString)
        {
            try
            {
                var serializer = new DataContractSerializer(typeof(List<T>));
                using (var reader = XmlReader.Create(new StringReader(xmlString)))
                {
                    // The as cast yields null rather than throwing if the XML reads back as some
                    // other type.
                    return serializer.ReadObject(reader) as List<T>;
                }
            }
            catch (Exception ex)
            {
                // A parse or contract failure is shown in a message box and becomes an empty list,
                // so callers receive no exception.
                MessageBox.Show(ex.Message);
                return new List<T>();
            }
        }
        /// <summary>
        /// 灏唖ourceObject鐨勫€艰祴姒傞珮targetObject
        /// </summary>
        public static void CopyForm<T>(this T targetObject, T sourceObject, params string[] escapePropertys)
        {
            // Properties come from the target's runtime type, and each PropertyInfo also reads the
            // source, so the source must be an instance of that property's declaring type. The
            // copy is shallow: reference-type values end up shared by both objects.
            var piList = targetObject.GetType().GetProperties();
            foreach (var pi in piList)
            {
                // A null escape list copies every property; names are matched case-sensitively.
                // Read-only properties and indexers have no single value to copy and are skipped.
                if ((escapePropertys == null || !escapePropertys.Contains(pi.Name)) && pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length == 0)
                {
                    var val = pi.GetValue(sourceObject, null);
                    pi.SetValue(targetObject, val, null);
                }
            }
        }
        /// <summary>
        /// 鑾峰彇浠诲崲璞$殑鑰勫€奸噸澶嶇殑娆ゅ€
        /// </summary>
        public static T Copy<T>(this T sourceObject, params string[] escapePropertys) where T : new()
        {
            T rtnObj = new T();
            // Example: Copy(src, "Id") returns a new T holding every readable, writable,
            // non-indexed public property value of src except Id.
            CopyForm(rtnObj, sourceObject, escapePropertys);
            return rtnObj;
        }
        /// <summary>
        /// 灏唖ourceObject鐨勫€艰祴姒傞珮targetObject
        /// </summary>
        public static void CopyByFieldForm<T>(this T targetObject, T sourceObject, params string[] escapeFields)
        {
            // Private fields are included, but private fields declared in a base class are not
            // returned for the derived type and so stay uncopied.
            var fiList = targetObject.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var fi in fiList)
            {
                if (escapeFields == null || !escapeFields.Contains(fi.Name))
                {
                    var val = fi.GetValue(sourceObject);
                    fi.SetValue(targetObject, val);
                }
            }
        }
        /// <summary>
        /// 浣跨敤鍙傛暟鑰€鐨勬棤鍙傛暟鏋勩犮犅傛箿鍚瑰悘褰扁€浣跨敤鍙傛暟鑰€鐨勬棤鍙傛暟鏋勩犮犅
        /// </summary>
        public static T CopyByField<T>(this T sourceObject, params string[] escapeFields) where T : new()
        {
            T rtnObj = new T();
            CopyByFieldForm(rtnObj, sourceObject, escapeFields);
            return rtnObj;
        }

        /// <summary>
        /// 灏嗗洖璋冪殑鏂规硶閲嶆柊鎵ц times娆
        /// </summary>
        public static void TryMultiTimes(int times, Action action)
        {
            // A times value of zero or less runs nothing, and an exception from action ends the
            // loop and propagates.
            for (int i = 0; i < times; i++)
            {
                action();
            }
        }
    }
}
