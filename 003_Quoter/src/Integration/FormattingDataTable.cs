/*
 * A DataTable whose rows are FormattingDataRow objects, so NewRow returns rows that show a column
 * value as their text. The constructors only pass through to DataTable, including the one used to
 * read a serialized table back.
 */
using System;
using System.Data;

namespace Quoter.Integration
{
    [Serializable]
    public class FormattingDataTable : DataTable
    {
        public FormattingDataTable() : base()
        {
        }

        public FormattingDataTable(string tableName) 
            : base(tableName)
        {

        }
        public FormattingDataTable(string tableName, string tableNamespace)
     : base(tableName, tableNamespace)
        {

        }

        /// <summary>
        /// Callers and subclasses of the serialization constructor must hold full trust.
        /// </summary>
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name = "FullTrust")]
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name = "FullTrust")]
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        public FormattingDataTable(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {

        }
        /// <summary>
        /// Must name the same type NewRowFromBuilder creates, since DataTable uses it when it
        /// builds row arrays.
        /// </summary>
        protected override Type GetRowType()
        {
            return typeof(FormattingDataRow);
        }


        // This method should be overridden. Otherwise, 
        // when creating typed DataRows using NewRow(), 
        // DataRow objects will be created instead 
        // of FormattingDataRow objects. 
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new FormattingDataRow(builder);
        }
    }
}
