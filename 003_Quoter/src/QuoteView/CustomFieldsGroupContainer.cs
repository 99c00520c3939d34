/*
 * Buckets custom fields into groups by category and exposes those groups ordered by their lowest
 * field sort weight. Callers add each field with AddField, call SortGroups to reorder the fields
 * within each group, and then call PopulateGroups to move the groups into the observable
 * collection. Clearing the collection also empties the map.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;

namespace Quoter.QuoteView
{
    public class CustomFieldGroup : ObservableCollection<CustomField>
    {
        public string Category { get; set; }

        public CustomFieldGroup() { }

        public CustomFieldGroup(string category)
        {
            this.Category = category;
        }

        public CustomFieldGroup(string category, IEnumerable<CustomField> collection) :
            base(collection)
        {
            this.Category = category;
        }
    }

    public class CustomFieldsGroupContainer : ObservableCollection<CustomFieldGroup>, IComparer<CustomFieldGroup>
    {
        Dictionary<string, CustomFieldGroup> m_groupMap;

        public CustomFieldsGroupContainer() 
        {        }

        public CustomFieldsGroupContainer(IEnumerable<CustomFieldGroup> collection) : base(collection)
        {
        }

        public void AddField(CustomField field)
        {
            if (m_groupMap == null)
                m_groupMap = new Dictionary<string, CustomFieldGroup> { };

            // Trims the category and maps null to the empty string, so " Misc " and "Misc" share
            // one group.
            var category = field.Category?.Trim() ?? "";;
            CustomFieldGroup group = null;

            if (!m_groupMap.ContainsKey(category))
            {
                group = new CustomFieldGroup(category);
                m_groupMap.Add(category, group);
            }
            else
            {
               group = m_groupMap[category];
            }
            group.Add(field); 
        }

        public void SortGroups()
        {
            // Loops over a snapshot so that entries can be replaced during the loop. Each group is
            // rebuilt with its fields ordered by Sort; for example, sorts 5, 2, 9 become 2, 5, 9.
            foreach(var kv in m_groupMap.ToArray())
            {
                m_groupMap[kv.Key] = new CustomFieldGroup(kv.Key, kv.Value.OrderBy(c => c.Sort));
            }
        }

        public void PopulateGroups()
        {
            // Groups are added in the map's enumeration order; the display order comes from
            // SortedItems instead.
            foreach (var group in m_groupMap.Values)
            {
                this.Add(group);
            }

            // Force collectionviewsource to recalc cached property
            base.OnPropertyChanged(new PropertyChangedEventArgs("SortedItems"));
        }

        // Groups are ordered by the lowest sort weight among the custom fields they contain.
        public int Compare(CustomFieldGroup x, CustomFieldGroup y)
        {
            var xs = x.Min(c => c.Sort);
            var ys = y.Min(c => c.Sort);

            if (xs == ys)
                return 0;
            else if (xs < ys)
                return -1;
            else
                return 1;

        }

        public IEnumerable<CustomFieldGroup> SortedItems
        {
            // Reordered on every read, with this container as the comparer. OrderBy is stable, so
            // groups with equal minimum sorts keep the order in which they were added.
            get => this.Items.OrderBy(g => g, this);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            m_groupMap?.Clear();
        }
    }
}
