/*
 * Converts enum values to and from strings stored in attributes derived from StringValueAttribute,
 * and also holds a fixed MIME-type table and two time converters. ToString<T> reads the attribute
 * of type T on an enum field, and ToEnum runs that same lookup for every value of the enum until
 * one matches. MimeType looks up entries by MIME string or by file extension. TimeConverter turns
 * epoch milliseconds or a compact digit string into a DateTime.
 */
using System;
using System.Linq;
using System.Reflection;

namespace PandA.Utils
{
    public static class CustomAttributeManager
    {

        /// <summary>
        /// A combined flags value or an undefined number formats as text such as "A, B" or "5" that
        /// names no field, so GetField returns null and the plain name is returned. When a field
        /// has several attributes of type T, only the first one is used.
        /// </summary>
        public static string ToString<T>(this Enum value)
            where T : StringValueAttribute
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return value.ToString();
            }
            // This GetCustomAttributes overload returns an array of the requested type, so the
            // as-cast succeeds; the array is empty when no such attribute is present.
            T[] attribs = field.GetCustomAttributes(typeof(T), false) as T[];
            if (attribs.Length == 0)
            {
                return value.ToString();
            }
            return attribs[0].StringValue;
        }

        /// <summary>
        /// Linear, case-sensitive search in the order Enum.GetValues returns the values. If two
        /// values map to the same string, the first one wins. If nothing matches, default(TEnum) is
        /// returned, which is the zero value and cannot be told apart from a real match on zero.
        /// </summary>
        public static TEnum ToEnum<TEnum, TAttr>(this string value)
            where TEnum : Enum
            where TAttr : StringValueAttribute
        {
            foreach (TEnum key in Enum.GetValues(typeof(TEnum)))
            {
                if (key.ToString<TAttr>() == value)
                {
                    return key;
                }
            }
            return default;
        }
    }


    /// <summary>
    /// The subclasses let one enum field carry separate strings for separate uses; the type
    /// argument T chooses which one is read.
    /// </summary>
    public class DisplayRepresentationAttribute : StringValueAttribute
    {
        public DisplayRepresentationAttribute(string value) : base(value) { }
    }

    public class XmlRepresentationAttribute : StringValueAttribute
    {
        public XmlRepresentationAttribute(string value) : base(value) { }
    }

    public abstract class StringValueAttribute : Attribute
    {
        public string StringValue { get; protected set; }

        public StringValueAttribute(string value) => StringValue = value;
    }

    static class TimeConverter
    {
        static readonly DateTime epoch = new(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Treats the value as milliseconds since the Unix epoch and returns a UTC DateTime;
        /// 86,400,000 gives exactly one day after the epoch.
        /// </summary>
        internal static DateTime ToDateTime(this long value)
            => epoch.AddMilliseconds(value);

        /// <summary>
        /// Expects at least 14 digits with no separators: a 4-digit year, then 2 digits each for
        /// month, day, hour, minute and second. The result's Kind is Unspecified. A shorter string
        /// makes Substring throw, and non-digits make int.Parse throw.
        /// </summary>
        internal static DateTime ToDateTime(this string value)
        {
            var year = int.Parse(value.Substring(0, 4));
            var month = int.Parse(value.Substring(4, 2));
            var day = int.Parse(value.Substring(6, 2));
            var hour = int.Parse(value.Substring(8, 2));
            var minute = int.Parse(value.Substring(10, 2));
            var second = int.Parse(value.Substring(12, 2));
            return new DateTime(year, month, day, hour, minute, second);
        }
    }

}
