using System;
using System.Linq;
using System.Threading.Tasks;
using DataObjects.Web;

namespace Quoter.Subscriptions;

/// <summary>
/// The catalogue being published from the designer: its identifier, its details from the server
/// and the state of the last publish.
/// </summary>
public class CatalogDesignerViewModel : ViewModel
{
    private string _CatalogId;
    private SubscriptionCatalog _Catalog;
    private string _Status;
    private bool _IsBusy;

    /// <summary>
    /// The user setting under which the last published catalogue's identifier is kept.
    /// </summary>
    public string CatalogSetting => "CatalogDesigner.CatalogId";

    /// <summary>
    /// Setting the identifier loads the catalogue's details.
    /// </summary>
    public string CatalogId
    {
        get => _CatalogId;
        set
        {
            SetValue(ref _CatalogId, value);
            _ = LoadCatalog();
        }
    }

    public SubscriptionCatalog Catalog
    {
        get => _Catalog;
        set => SetValue(ref _Catalog, value);
    }

    public string Status
    {
        get => _Status;
        set => SetValue(ref _Status, value);
    }

    public bool IsBusy
    {
        get => _IsBusy;
        set => SetValue(ref _IsBusy, value);
    }

    private async Task LoadCatalog()
    {
        try
        {
            var catalogs = await Global.Session.GetSubscriptionCatalogs();
            Catalog = catalogs?.FirstOrDefault(c => c.SubscriptionIdentifier == CatalogId);
        }
        catch (Exception ex)
        {
            Status = "Unable to load the catalogue: " + ex.Message;
        }
    }

    /// <summary>
    /// Publishes the catalogue to its subscribers; the outcome is shown in Status.
    /// </summary>
    internal async Task<bool> Publish()
    {
        if (string.IsNullOrEmpty(CatalogId) || IsBusy)
            return false;

        IsBusy = true;
        Status = "Publishing...";
        try
        {
            bool published = await Global.Session.PublishCatalog(CatalogId);
            Status = published ? $"Published {DateTime.Now:g}." : "The catalogue was not published.";
            if (published)
                await LoadCatalog();
            return published;
        }
        catch (Exception ex)
        {
            Status = "Unable to publish the catalogue: " + ex.Message;
            return false;
        }
        finally
        {
            IsBusy = false;
        }
    }
}
