using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace CommonExtensions
{
    /// <summary>
    /// Settings kept as one JSON object in a file, one entry per property. A derived class exposes each setting as a
    /// property whose getter calls GetSetting with the value to use when nothing is stored and whose setter calls
    /// SetSetting; the property name is the key. Every change is written to the file straight away.
    /// </summary>
    public abstract class SettingsBase
    {
        readonly string m_filePath;
        readonly Dictionary<string, JsonElement> m_values;
        readonly object m_lock = new object();

        protected SettingsBase(string filePath)
        {
            m_filePath = filePath;
            m_values = Load(filePath);
        }

        static Dictionary<string, JsonElement> Load(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    var values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(filePath));
                    if (values != null) return values;
                }
            }
            catch (Exception)
            {
                // An unreadable file starts the settings afresh; it is replaced on the next change.
            }
            return new Dictionary<string, JsonElement>();
        }

        protected T GetSetting<T>(T defaultValue = default, [CallerMemberName] string name = null)
        {
            lock (m_lock)
            {
                if (name == null || !m_values.TryGetValue(name, out JsonElement element)) return defaultValue;
                try
                {
                    return element.Deserialize<T>();
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// Null removes the entry, so the getter's default applies again.
        /// </summary>
        protected void SetSetting<T>(T value, [CallerMemberName] string name = null)
        {
            if (name == null) return;
            lock (m_lock)
            {
                if (value == null)
                    m_values.Remove(name);
                else
                    m_values[name] = JsonSerializer.SerializeToElement(value);

                string folder = Path.GetDirectoryName(m_filePath);
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                File.WriteAllText(m_filePath, JsonSerializer.Serialize(m_values, new JsonSerializerOptions { WriteIndented = true }));
            }
        }

        /// <summary>
        /// Keeps a value (such as a password) from being stored as readable text; it is not encryption.
        /// </summary>
        protected static string Obfuscate(string value)
        {
            return value == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        protected static string DeObfuscate(string value)
        {
            if (value == null) return null;
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(value));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
