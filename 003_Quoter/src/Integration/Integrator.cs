/*
 * Autocomplete source interface plus the integration kinds; there is one integration besides None.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Quoter.Integration
{
    interface IAutoCompleteProvider
    {
        string[] GetAutoCompleteValues(object sender, string field);
    }

    public enum IntegrationType {
        None = 0, Pastel = 1,
    }
}
