using System.Globalization;

namespace CommonExtensions
{
    /// <summary>
    /// Conversions of loosely typed values (database columns, XML attributes, JSON text) that fall back to a
    /// default instead of throwing. Null and DBNull always give the default.
    /// </summary>
    public static class ObjectExtensions
    {
        static bool IsEmpty(object o)
        {
            return o == null || o == DBNull.Value || (o is string s && string.IsNullOrWhiteSpace(s));
        }

        public static string SafeToString(this object o)
        {
            return (o == null || o == DBNull.Value) ? string.Empty : o.ToString();
        }

        /// <summary>
        /// Accepts booleans, "true"/"false" in any case, and numbers (non-zero is true).
        /// </summary>
        public static bool SafeToBool(this object o, bool _default = false)
        {
            if (IsEmpty(o)) return _default;
            if (o is bool b) return b;
            string s = o.ToString().Trim();
            if (bool.TryParse(s, out b)) return b;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d != 0;
            return _default;
        }

        /// <summary>
        /// Numbers are converted directly; text is read in the current culture, then the invariant one.
        /// </summary>
        public static double SafeToDouble(this object o, double _default = 0)
        {
            if (IsEmpty(o)) return _default;
            if (o is not string && o is IConvertible)
            {
                try { return Convert.ToDouble(o, CultureInfo.CurrentCulture); }
                catch (Exception) { return _default; }
            }
            string s = o.ToString();
            if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double d)) return d;
            if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d)) return d;
            return _default;
        }

        public static float SafeToFloat(this object o, float _default = 0)
        {
            return (float)o.SafeToDouble(_default);
        }

        /// <summary>
        /// Whole-number text and integral values only; text such as "1.5" or a value out of range gives the default.
        /// </summary>
        public static int SafeToInt32(this object o, int _default = 0)
        {
            if (IsEmpty(o)) return _default;
            if (o is not string && o is IConvertible)
            {
                try { return Convert.ToInt32(o, CultureInfo.CurrentCulture); }
                catch (Exception) { return _default; }
            }
            return int.TryParse(o.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : _default;
        }

        /// <summary>
        /// Reads an enum member from its name (any case) or its number; anything else gives the default.
        /// </summary>
        public static T ToEnum<T>(this object o, T _default = default) where T : struct, Enum
        {
            if (IsEmpty(o)) return _default;
            return Enum.TryParse(o.ToString().Trim(), true, out T value) ? value : _default;
        }

        /// <summary>
        /// Copies every readable public property of source onto the public settable property of the same name and a
        /// compatible type on destination. The two objects may be of different types.
        /// </summary>
        public static void CopyProperties(this object source, object destination)
        {
            if (source == null || destination == null)
                throw new ArgumentNullException(source == null ? nameof(source) : nameof(destination));

            Type destType = destination.GetType();
            foreach (var srcProp in source.GetType().GetProperties())
            {
                if (!srcProp.CanRead || srcProp.GetIndexParameters().Length > 0) continue;
                var destProp = destType.GetProperty(srcProp.Name);
                var setter = destProp?.GetSetMethod();
                if (setter == null || setter.IsStatic || destProp.GetIndexParameters().Length > 0) continue;
                if (!destProp.PropertyType.IsAssignableFrom(srcProp.PropertyType)) continue;
                destProp.SetValue(destination, srcProp.GetValue(source));
            }
        }
    }
}
