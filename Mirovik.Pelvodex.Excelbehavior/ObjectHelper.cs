/*
 * Reflection and serialization helpers for entities: read or write a property by name, copy public
 * properties or instance fields from one object to another, and convert a list to and from
 * DataContract XML. Copy and CopyByField create a new T with its parameterless constructor and
 * fill it through CopyForm or CopyByFieldForm. Members are looked up on the target's runtime type,
 * so a source of another type must still have them. ToEntityList reports failures in a message box
 * and returns an empty list instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Xml;

namespace Mirovik.Pelvodex.Excelbehavior
{
    public static class ObjectHelper
    {
        public static object GetProperty<T>(this T targetObject, string propertyName)
        {
            // Only public properties are found; an unknown name leaves pi null, and the next call
            // throws NullReferenceException.
            var pi = targetObject.GetType().GetProperty(propertyName);
            return pi.GetValue(targetObject, null);
        }

        public static void SetProperty<T>(this T targetObject, string propertyName, object value)
        {
            var pi = targetObject.GetType().GetProperty(propertyName);
            pi.SetValue(targetObject, value, null);
        }

        public static string ToXml(this IList sourceObjectList)
        {
            // The serializer uses the list's runtime type, so a List<T> written here matches what
            // ToEntityList<T> reads back.
            DataContractSerializer serializer =
               new DataContractSerializer(sourceObjectList.GetType());

            StringBuilder result = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(result))
            {
                serializer.WriteObject(writer, 
                    sourceObjectList);
            }

            // The builder is read only after the using block disposes the writer, which flushes
            // the buffered XML.
            return result.ToString();
        }

        public static List<T> ToEntityList<T>(this string xmlString)
        {
            try
            {
                var serializer = new DataContractSerializer(typeof(List<T>));
                using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(xmlString)))
                {
                    return serializer.ReadObject(reader) as List<T>;
                }
            }
            catch(Exception ex)
            {
                // Any failure ends here, including null input rejected by StringReader: a message
                // box, then an empty list.
                MessageBox.Show(ex.Message);
                return new List<T>();
            }
        }

        /// <summary>
        /// Copies every public property found on the target's runtime type; the source must have
        /// the same properties. Names in escapePropertys, read-only properties and indexers are
        /// skipped.
        /// </summary>
        public static void CopyForm<T>(this T targetObject, T sourceObject, params string[] escapePropertys)
        {
            var pis = targetObject.GetType().GetProperties();
            foreach (var pi in pis)
            {
                if ((escapePropertys != null && escapePropertys.Contains(pi.Name)) || !pi.CanRead || !pi.CanWrite || pi.GetIndexParameters().Length > 0)
                    continue;
                var value = pi.GetValue(sourceObject, null);
                pi.SetValue(targetObject, value, null);
            }
        }

        public static T Copy<T>(this T sourceObject, params string[] escapePropertys) where T : new()
        {
            // Example: calling Copy with "Id" returns a new T holding every copyable property of
            // the source except Id.
            T t = new T();

            t.CopyForm<T>(sourceObject,escapePropertys);
            return t;
        }

        public static void CopyByFieldForm<T>(this T targetObject, T sourceObject, params string[] escapeFields)
        {
            // Private fields are included, so state without public properties is copied too;
            // private fields declared in base classes are not returned by GetFields on the derived
            // type.
            var flags = System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.NonPublic;
            var fis = targetObject.GetType().GetFields(flags);
            foreach (var fi in fis)
            {
                // A field is copied unless its name is in escapeFields; when called with no names,
                // every field is copied.
                if (escapeFields != null && !escapeFields.Contains(fi.Name))
                {
                    var value = fi.GetValue(sourceObject);
                    fi.SetValue(targetObject, value);
                }
            }
        }

        public static T CopyByField<T>(this T sourceObject, params string[] escapeFields) where T : new()
        {
            T t = new T();

            t.CopyByFieldForm<T>(sourceObject, escapeFields);
            return t;
        }

        public static void TryMultiTimes(int times, Action action)
        {
            // Calls action once per iteration; an exception stops the loop and propagates, and a
            // times of zero or less runs nothing.
            for (var i = 0; i < times; i++)
            {
                action();
            }
        }
    }
}
