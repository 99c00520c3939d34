/*
 * Picks an editor template for a data-filter field by matching the field's property name against a
 * list of rules, and falls back to the base selector when no rule matches.
 */
namespace Quoter.Report.RadReports.CheckInMapReport
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls.Data.DataFilter;

    internal class FilterEditorTemplateSelector : DataTemplateSelector
    {
        private List<FilterEditorTemplateRule> m_Rules;

        internal List<FilterEditorTemplateRule> Rules
        {
            get
            {
                // The list is created on first access, so rules can be added without setting it up
                // first.
                return this.m_Rules ?? (this.m_Rules = new List<FilterEditorTemplateRule>());
            }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The cast throws if the item is anything other than an ItemPropertyDefinition.
            ItemPropertyDefinition definition = (ItemPropertyDefinition)item;

            foreach (FilterEditorTemplateRule rule in this.Rules)
            {
                // The first match wins, so when two rules share a name the earlier one is used.
                if (rule.PropertyName == definition.PropertyName)
                    return rule.Template;
            }

            return base.SelectTemplate(item, container);
        }
    }

    internal class FilterEditorTemplateRule
    {
        internal string PropertyName { get; set; } = default!;
        internal DataTemplate Template { get; set; } = default!;
    }
}
