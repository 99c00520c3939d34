using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace Quoter
{
    /// <summary>
    /// This class holds a SINGLE quote value as presented in the exported Current vs. Proposed spreadsheet.
    /// </summary>
    [XmlType("Entry")]
    public class qtCurrentVsProposedEntry
    {
        /// <summary>
        /// String representation of the value to be exported.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Index of the column in which this entry value will be placed.
        /// </summary>
        public string Column { get; set; }

        /// <summary>
        /// Short description for this value in the column header
        /// </summary>
        public string ColumnHeader { get; set; }

    }

    /// <summary>
    /// Defines a row in the Current Vs. Proposed Callout.
    /// The row is a collection of qtCurrentVsProposedEntry objects
    /// </summary>
    [XmlType("Row")]
    public class qtCurrentVsProposedRow
    {
        /// <summary>
        /// Entries always starts empty, so callers can add without a null check.
        /// </summary>
        public qtCurrentVsProposedRow()
        {
            Entries = new ObservableCollection<qtCurrentVsProposedEntry>();
        }

        /// <summary>
        /// Deep copy: each entry is recreated so edits to the copy never change the source row. A
        /// null source or source.Entries throws.
        /// </summary>
        public qtCurrentVsProposedRow(qtCurrentVsProposedRow source)
        {
            // Entries is always null at this point in a constructor, so this always creates the
            // collection.
            if (Entries == null) Entries = new ObservableCollection<qtCurrentVsProposedEntry>();

            //for rows, this is easy. Iterate through the entries and create a new row entry object.
            foreach (qtCurrentVsProposedEntry s in source.Entries)
            {

                Entries.Add(new qtCurrentVsProposedEntry()
                {
                    Column = s.Column,
                    ColumnHeader = s.ColumnHeader,
                    Value = s.Value
                });
            }

        }

        /// <summary>
        /// Each vs. proposed callout has a list of Entries.
        /// The Entries for a single row are contained in an ObservableCollection object for databinding support.
        /// Entry index[0] should be the ENTRY header, [1] the header for the current quote and [2] the header 
        /// for the proposed quote.
        /// </summary>
        public ObservableCollection<qtCurrentVsProposedEntry> Entries { get; set; }

        /// <summary>
        /// Returns the first entry whose Column matches exactly (case-sensitive), or null if none
        /// does.
        /// </summary>
        internal qtCurrentVsProposedEntry GetAt(string col)
        {
            return Entries.FirstOrDefault(e => e.Column == col);
        }
        /// <summary>
        /// Convenience overload for single-letter column keys, e.g. 'B' looks up "B".
        /// </summary>
        internal qtCurrentVsProposedEntry GetAt(char col)
        {
            return GetAt(col.ToString());
        }
    }
}
