/*
 * Holds one row of named column values in a dictionary and exposes them as dynamic members, so
 * member reads and writes on a dynamic reference go through the string indexer. The JSON
 * constructor fills the row from a JSON object's top-level properties. Adding a column, or storing
 * a value that differs from the current one, raises PropertyChanged with the column name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using Newtonsoft.Json.Linq;

namespace Quoter.Report.RadReports
{
    public class DynamicRow : DynamicObject, INotifyPropertyChanged
    {
        #region Members

        private Dictionary<string, object> data;

        #endregion

        #region Observable

        /// <summary>Notify property changed</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>Raise property changed event</summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        internal DynamicRow()
        {
            data = new Dictionary<string, object>();
        }

        internal DynamicRow(string json) : this()
        {
            JObject jsonObject = JObject.Parse(json);

            foreach (JProperty prop in jsonObject.Properties())
            {
                // Each property goes through the indexer, so it raises a change event. Json.NET
                // converts the token to a plain object.
                this[prop.Name] = prop.Value.ToObject(typeof(object));
            }
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return data.Keys;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Reading an unknown member never fails, because the indexer returns null for a
            // missing column.
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }

        public object this[string columnName]
        {
            get
            {
                if (data.TryGetValue(columnName, out object result))
                    return result;
                return null;
            }
            set
            {
                if (!data.ContainsKey(columnName))
                {
                    data.Add(columnName, value);
                    OnPropertyChanged(columnName);
                }
                else if (data[columnName] != value)
                {
                    data[columnName] = value;
                    OnPropertyChanged(columnName);
                }
            }
        }
    }
}
