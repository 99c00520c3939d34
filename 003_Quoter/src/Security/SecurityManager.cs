/*
 * A string-keyed dictionary whose indexer returns an empty string for a missing key instead of
 * throwing, and which can be filled from two parallel lists of equal length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quoter.Security
{
    class SecurityManager : Dictionary<string, string>
    {
        private int m_userid;
        internal SecurityManager(int userId)
        {
            m_userid = userId;
        }

        /// <summary>
        /// Declared with new, so this lookup applies only through a SecurityManager reference; code
        /// holding it as a Dictionary gets the base indexer.
        /// </summary>
        new public string this[string key]
        {
            get
            {
                string value;
                if (TryGetValue(key, out value)) return value;
                return string.Empty;
            }
            set
            {
                base[key] = value;
            }
        }

        internal void FromLists(List<string> keys, List<string> values)
        {
            if (keys == null || values == null) throw new ArgumentException("SecurityManager keys or value collection is null.");
            if (keys.Count != values.Count) throw new ArgumentException("SecurityManager keys and value counts do not match.");

            for (int i = 0; i < keys.Count; i++)
            {
                this[keys[i]] = values[i];
            }
        }
    }
}
