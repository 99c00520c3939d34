// Stand-in for UniversalTypeConverter (namespace TB.ComponentModel): converts a value to another
// type through casts, Convert.ChangeType, enums and TypeConverters, with the current culture unless
// one is given; As<T>().OrDefault() gives the type's default where the value does not convert.
// Only the extension methods the callers use.
using System.ComponentModel;
using System.Globalization;

namespace TB.ComponentModel
{
    public static class UniversalTypeConverter
    {
        public static bool IsConvertibleTo<T>(this object value) => TryConvert(value, typeof(T), null, out _);

        public static bool IsConvertibleTo<T>(this object value, CultureInfo culture) => TryConvert(value, typeof(T), culture, out _);

        public static bool IsConvertibleTo<T>(this object value, out T result) => IsConvertibleTo(value, out result, null);

        public static bool IsConvertibleTo<T>(this object value, out T result, CultureInfo culture)
        {
            bool ok = TryConvert(value, typeof(T), culture, out object converted);
            result = ok ? (T)converted : default;
            return ok;
        }

        public static bool IsConvertibleTo(this object value, Type destinationType) => TryConvert(value, destinationType, null, out _);

        public static bool IsConvertibleTo(this object value, Type destinationType, out object result) => TryConvert(value, destinationType, null, out result);

        public static bool IsConvertibleTo(this object value, Type destinationType, out object result, CultureInfo culture) => TryConvert(value, destinationType, culture, out result);

        public static bool IsConvertibleTo(this ReadOnlySpan<char> value, Type destinationType) => TryConvert(value.ToString(), destinationType, null, out _);

        public static T To<T>(this object value) => (T)To(value, typeof(T), null);

        public static T To<T>(this object value, CultureInfo culture) => (T)To(value, typeof(T), culture);

        public static object To(this object value, Type destinationType) => To(value, destinationType, null);

        public static object To(this ReadOnlySpan<char> value, Type destinationType) => To(value.ToString(), destinationType, null);

        public static ConversionResult<T> As<T>(this object value)
        {
            bool ok = TryConvert(value, typeof(T), null, out object converted);
            return new ConversionResult<T>(ok, ok ? (T)converted : default);
        }

        private static object To(object value, Type destinationType, CultureInfo culture)
        {
            if (TryConvert(value, destinationType, culture, out object result))
                return result;
            throw new InvalidCastException($"Cannot convert '{value}' to {destinationType}");
        }

        private static bool TryConvert(object value, Type destinationType, CultureInfo culture, out object result)
        {
            culture ??= CultureInfo.CurrentCulture;
            result = null;
            Type underlying = Nullable.GetUnderlyingType(destinationType);
            bool acceptsNull = !destinationType.IsValueType || underlying != null;
            if (value == null || value is DBNull)
                return acceptsNull;
            if (underlying != null && value is string blank && blank.Trim().Length == 0)
                return true;
            Type target = underlying ?? destinationType;
            if (target.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            try
            {
                if (target == typeof(string))
                {
                    result = Convert.ToString(value, culture);
                    return true;
                }
                if (target.IsEnum)
                {
                    if (value is string name)
                        return Enum.TryParse(target, name.Trim(), true, out result);
                    result = Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), culture));
                    return true;
                }
                if (value is string text)
                {
                    TypeConverter fromString = TypeDescriptor.GetConverter(target);
                    if (fromString.CanConvertFrom(typeof(string)))
                    {
                        result = fromString.ConvertFromString(null, culture, text.Trim());
                        return true;
                    }
                    return false;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    result = Convert.ChangeType(value, target, culture);
                    return true;
                }
                TypeConverter targetConverter = TypeDescriptor.GetConverter(target);
                if (targetConverter.CanConvertFrom(value.GetType()))
                {
                    result = targetConverter.ConvertFrom(null, culture, value);
                    return true;
                }
                TypeConverter sourceConverter = TypeDescriptor.GetConverter(value);
                if (sourceConverter.CanConvertTo(target))
                {
                    result = sourceConverter.ConvertTo(null, culture, value, target);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException
                                       || ex is ArgumentException || ex is NotSupportedException)
            {
                result = null;
            }
            return false;
        }
    }

    /// <summary>The outcome of As&lt;T&gt;: the converted value, or the type's default where the value does not convert.</summary>
    public readonly struct ConversionResult<T>
    {
        private readonly bool _success;
        private readonly T _value;

        public ConversionResult(bool success, T value)
        {
            _success = success;
            _value = value;
        }

        public T OrDefault() => _success ? _value : default;
    }
}
