using Newtonsoft.Json;
using System.Collections;
using System.Reflection;
using System.Text;

namespace DataObjects
{
    public static class ShallowCopy
    {
        /// <summary>
        /// Only public writable properties are copied, and references are shared with the original.
        /// Public fields are never copied.
        /// </summary>
        public static T MakeShallowCopy<T>(this T original) where T : new()
        {
            T copy = new T();
            // Strings implement IEnumerable too, so they are exempted here and copied like any
            // other value.
            foreach (PropertyInfo prop in typeof(T).GetProperties())
            {
                // Lists or enumerable objects will not be copied
                // This means that they'll need a deep copy
                if (prop.PropertyType != typeof(string) && prop.PropertyType.GetInterface(typeof(IEnumerable).Name) != null)
                    continue;
                if (!prop.CanWrite)
                    continue;

                prop.SetValue(copy, prop.GetValue(original, null), null);
            }
            return copy;
        }
        /// <summary>
        /// Writes one flat JSON object holding only value-type and string properties of the runtime
        /// type; nested objects and lists are left out.
        /// </summary>
        public static string ShallowCopyToJson(this object original)
        {
            StringBuilder sb = new StringBuilder();
            using (JsonWriter jsonWriter = new JsonTextWriter(new System.IO.StringWriter(sb)))
            {
                jsonWriter.WriteStartObject();
                foreach (PropertyInfo prop in original.GetType().GetProperties())
                {
                    if (!prop.PropertyType.IsValueType && prop.PropertyType != typeof(string)) continue;
                    // Overkill but any objects or lists or enumerable object will not be copied
                    // This means that they'll need a deep copy
                    if (prop.PropertyType != typeof(string) && prop.PropertyType.GetInterface(typeof(IEnumerable).Name) != null)
                        continue;
                    jsonWriter.WritePropertyName(prop.Name);
                    // Nullable value types count as value types, so a null here is written as JSON
                    // null.
                    jsonWriter.WriteValue(prop.GetValue(original, null));
                }
                jsonWriter.WriteEndObject();
            }
            return sb.ToString();
        }
    }
}
