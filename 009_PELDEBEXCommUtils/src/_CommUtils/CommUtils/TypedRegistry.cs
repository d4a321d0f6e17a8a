/*
 * Converts between names, integers and members of the enum type T. Undefined input gives
 * default(T), or the bare number when an integer is described.
 */
using System;

namespace App
{
    public static class TypedRegistry<T>
    {
        public static T FromString(string value)
        {
            if (Enum.IsDefined(typeof(T), value))
            {
                return (T)Enum.Parse(typeof(T), value);
            }
            return default(T);
        }

        public static string Describe(T value)
        {
            return Enum.GetName(typeof(T), (object)value);
        }

        public static T FromInt(int value)
        {
            if (Enum.IsDefined(typeof(T), (object)value))
            {
                return (T)Enum.ToObject(typeof(T), value);
            }
            return default(T);
        }

        public static string DescribeInt(int value)
        {
            if (Enum.IsDefined(typeof(T), (object)value))
            {
                // Defined values are formatted with the number and the member name through an
                // encoded format string.
                return string.Format(EncodedStrings.ReadString(484), (object)value, Describe(FromInt(value)));
            }
            return value.ToString();
        }
    }
}
