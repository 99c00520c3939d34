/*
 * Chooses a filter editor template by matching the item's property name against a rule list that
 * is created on first use, and falls back to the base selector when no rule matches.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Data.DataFilter;

namespace Quoter.Report.RadReports.MapReport;

class FilterEditorTemplateSelector : DataTemplateSelector
{
    private List<FilterEditorTemplateRule>? m_Rules;

    internal List<FilterEditorTemplateRule> Rules
    {
        get
        {
            if (m_Rules == null)
                m_Rules = new List<FilterEditorTemplateRule>();
            return m_Rules;
        }
    }
    
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // The item must be an ItemPropertyDefinition, or the cast throws.
        ItemPropertyDefinition? itemPD = (ItemPropertyDefinition)item;

        // Rules are checked in list order, so the first rule with a matching name wins and later
        // duplicates are never reached.
        foreach (FilterEditorTemplateRule rule in Rules)
        {
            if (rule.PropertyName == itemPD.PropertyName)
            {
                // A matching rule whose Template is null returns null.
                return rule.Template;
            }
        }

        return base.SelectTemplate(item, container);
    }
}
