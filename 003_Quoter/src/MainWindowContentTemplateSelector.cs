/*
 * Picks the DataTemplate for a main-window view item by matching its Name against seven fixed tab
 * names, each tied to a settable template property. An item that is not a view item, or has an
 * unknown name, gets whatever template the previous call returned. That value starts as null, so
 * the result sticks to the last match.
 */
using System.Windows;
using System.Windows.Controls;


namespace Quoter
{
    public class MainWindowContentTemplateSelector : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            // Starting from the previous result makes a miss repeat it: an item named
            // "SettingsTab" after "QuotesTab" gets the quotes template again.
            DataTemplate _ThisTemplateProvided = _LastTemplateProvided;

            var itemAsControl = item as MainWindowViewManager.ViewItem;

            if (itemAsControl != null)
            {
                // Names are matched exactly and case-sensitively, and "PackageAdminTab" maps to
                // ProductEditTemplate rather than a property of its own name.
                switch (itemAsControl.Name)
                {
                    case "ClientsTab":
                        _ThisTemplateProvided = this.ClientsTemplate;
                        break;
                    case "DashboardTab":
                        _ThisTemplateProvided = this.DashboardTemplate;
                        break;
                    case "QuotesTab":
                        _ThisTemplateProvided = this.QuotesTemplate;
                        break;
                    case "PackageAdminTab":
                        _ThisTemplateProvided = this.ProductEditTemplate;
                        break;
                    case "ReportsTab":
                        _ThisTemplateProvided = this.ReportsTemplate;
                        break;
                    case "CompanyAdminTab":
                        _ThisTemplateProvided = this.CompanyAdminTemplate;
                        break;
                    case "IntegrationsTab":
                        _ThisTemplateProvided = this.IntegrationsTemplate;
                        break;
               }
            }

            // Store the last one that was provided to reduce some load but also probably null while we dont provide anything
            _LastTemplateProvided = _ThisTemplateProvided;
            return _LastTemplateProvided;
        }

        // I dont think theres any need for multi threaded support here right now
        private DataTemplate _LastTemplateProvided = null;

        // Data templates
        public DataTemplate QuotesTemplate
        {
            // These are plain auto-properties that raise no change notification, and
            // SelectTemplate reads them only at call time, so a template assigned later affects
            // only later selections.
            get;
            set;
        }
        public DataTemplate DashboardTemplate
        {
            get;
            set;
        }
        public DataTemplate ProductEditTemplate
        {
            get;
            set;
        }
        public DataTemplate ClientsTemplate
        {
            get;
            set;
        }
        public DataTemplate ReportsTemplate
        {
            get;
            set;
        }
        public DataTemplate CompanyAdminTemplate
        {
            get;
            set;
        }
        public DataTemplate IntegrationsTemplate
        {
            get;
            set;
        }
    }
}
