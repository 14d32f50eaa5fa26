/*
 * Lists an enum's values through reflection, reading each public static literal field in the order
 * GetFields returns them. Both overloads throw ArgumentException for a type that is not an enum.
 * The generic overload returns T[]; the Type overload builds an array whose element type is the
 * enum itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SelreVel.Core.API.Util
{
    public static class EnumHelper
    {
        public static T[] GetValues<T>()
        {
            System.Type enumType = typeof(T);

            if (!enumType.IsEnum)
            {
                throw new System.ArgumentException(
                    "Type '" + enumType.Name + "' is not an enum");
            }

            List<T> values = new List<T>();
            // IsLiteral keeps only the constant members and drops the enum's instance value__
            // field. Two names for one number give that value twice.
            var fields =
                from field in enumType.GetFields()
                where field.IsLiteral
                select field;

            foreach (FieldInfo field in fields)
            {
                // For a static field GetValue ignores its argument, so passing enumType has no
                // effect.
                object value = field.GetValue(enumType);
                values.Add((T)value);
            }

            return values.ToArray();
        }

        public static System.Array GetValues(System.Type enumType)
        {
            if (!enumType.IsEnum)
            {
                throw new System.ArgumentException(
                    "Type '" + enumType.Name + "' is not an enum");
            }

            List<object> values = new List<object>();
            var fields =
                from field in enumType.GetFields()
                where field.IsLiteral
                select field;

            foreach (FieldInfo field in fields)
            {
                object value = field.GetValue(enumType);
                values.Add(value);
            }

            // An array of the enum type itself, so callers can cast it to E[].
            System.Array result = System.Array.CreateInstance(enumType, values.Count);
            for (int i = 0; i < values.Count; i++)
                result.SetValue(values[i], i);
            return result;
        }
    }
}
