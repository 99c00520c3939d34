/*
 * Holds arbitrary objects under string keys in a private dictionary, in memory only and apart from
 * the system clipboard. GetValue returns null for an unknown key, and SetValue adds or replaces an
 * entry, so each key holds at most one value.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
 
namespace Quoter 
{
    internal class InternalClipboard
    {
        private Dictionary<string, object> m_ClipboardValues = new Dictionary<string,object>();
            
        #region Constructors

        internal InternalClipboard()
        { }

        ~InternalClipboard()
        {
            m_ClipboardValues.Clear();
        }

        #endregion
        internal object GetValue(string sKey)
        {
            if (m_ClipboardValues.ContainsKey(sKey))
                return m_ClipboardValues[sKey];
            else
                return null; 
        }

        internal void SetValue(string sKey, object o)
        {
            if (m_ClipboardValues.ContainsKey(sKey))
                m_ClipboardValues[sKey] = null;
            m_ClipboardValues[sKey] = o;
        }
    }
}
