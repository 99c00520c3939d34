/*
 * Caches lookups for loading qtProduct rows from an IDataReader. Load records each column's
 * ordinal by name. It also maps every writable qtProduct property to its DataMember Name, or to
 * the property's own name when none is given. OrdinalForProp and NameForProp read these maps, so
 * Load must run first. Dispose empties the maps and drops the property list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quoter
{
    class ProductLoaderCache : IDisposable
    {
        Dictionary<String, int> Ordinals = new Dictionary<String, int>();
        Dictionary<String, string> PropertyNames = new Dictionary<string, string>();
        internal PropertyInfo[] Properties;

        internal void Load(IDataReader reader)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // A duplicated column name keeps the ordinal of its last occurrence.
                Ordinals[reader.GetName(i)] = i;
            }

            Properties = typeof(qtProduct).GetProperties().Where(p => p.CanWrite).ToArray();
            foreach (var prop in Properties)
            {
                String alias = prop.Name;
                var attributes = prop.GetCustomAttributes(typeof(DataMemberAttribute), true);
                // With several DataMember attributes, the last one with a non-null Name wins;
                // without any, the alias stays the property name.
                foreach (DataMemberAttribute d in attributes)
                {
                    alias = d.Name ?? alias;
                }
                PropertyNames[prop.Name] = alias;
            }
        }

        /// <summary>
        /// Returns -1 when the reader had no column of that name.
        /// </summary>
        internal int OrdinalForProp(String name)
        {
            int ordinal = -1;
            if (Ordinals.TryGetValue(name, out ordinal))
                return ordinal;

            return -1;
        }

        /// <summary>
        /// An unknown property name is returned unchanged.
        /// </summary>
        internal string NameForProp(String name)
        {
            string Name = name;
            if (PropertyNames.TryGetValue(name, out Name))
                return Name;

            return name;
        }

        public void Dispose()
        {
            Ordinals.Clear();
            Properties = null;
            PropertyNames.Clear();
        }
    }
}
