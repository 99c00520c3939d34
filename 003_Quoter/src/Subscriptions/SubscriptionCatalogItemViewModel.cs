/*
 * Holds a single SubscriptionCatalogItem, created empty by the constructor, and exposes it
 * read-only for binding through Item.
 */
using DataObjects.Web;
using Telerik.Windows.Controls;

namespace Quoter.Subscriptions;

public class SubscriptionCatalogItemViewModel : ViewModelBase
{
    private SubscriptionCatalogItem _item;

    public SubscriptionCatalogItem Item => _item;

    public SubscriptionCatalogItemViewModel()
    {
        _item = new SubscriptionCatalogItem();
    }
}
