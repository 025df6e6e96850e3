using System;
using System.Collections.Generic;
using System.Reflection;

namespace NORTALOR.GENERAL
{
    public static class EnumHelper
    {
        // Each value once: a second spelling of a value (an alias) is not a value of its own

        public static Enum[] GetEnumValues(Type in_EnumType)
        {
            List<Enum> Values = new List<Enum>();
            foreach (Enum Value in Enum.GetValues(in_EnumType))
            {
                // Enum.GetValues gives one entry per name, so an alias repeats an earlier value;
                // Equals on the boxed values drops the repeat.
                if (Values.Contains(Value) == false)
                {
                    Values.Add(Value);
                }
            }
            return Values.ToArray();
        }

        /// <summary>
        /// The values in declaration order, read from the enum's fields (the Xbox 360 had no Enum.GetValues).
        /// </summary>
        public static T[] GetValuesXbox360<T>()
        {
            List<T> Values = new List<T>();
            // Public static fields of an enum are its named constants; the instance field holding
            // the value is excluded.
            foreach (FieldInfo Field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                T Value = (T)Field.GetValue(null);
                if (Values.Contains(Value) == false)
                {
                    Values.Add(Value);
                }
            }
            return Values.ToArray();
        }
    }
}
