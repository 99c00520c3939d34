/*
 * A data row whose ToString gives one column's value, the DisplayMemberPath column or else the
 * first, so list controls show a field instead of the type name.
 */
using System;
using System.Data;

namespace Quoter.Integration
{
    [Serializable]
    public class FormattingDataRow : DataRow
    {
        internal string DisplayMemberPath { get; set; }
        public FormattingDataRow(DataRowBuilder builder):base(builder)
        {
        
        }

        public override string ToString()
        {
            {
                if(this.ItemArray.Length != 0 && DisplayMemberPath != null)
                    return (this[this.DisplayMemberPath]).ToString();
                else if (this.ItemArray.Length != 0)
                    return this.ItemArray[0].ToString();
            }
            return base.ToString();
        }
    }
}
