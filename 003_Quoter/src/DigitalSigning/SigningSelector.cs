namespace Quoter.DigitalSigning;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// This class selects the active signing service based on the active plugins.
/// </summary>
public class SigningSelector
{
    /// <summary>
    /// Selection state is static, so it is shared by every SigningSelector instance for the life of
    /// the process.
    /// </summary>
    private static string ActiveIntegrationId = string.Empty;
    private static bool NoActivePlugins = false;
    private static bool Initialized = false;

    // constructor
    public SigningSelector()
    {
        // no op
    }

    /// <summary>
    /// Synchronous method used by the QuoteTemplateGenerator to select the active signing service.
    /// </summary>
    /// <returns></returns>
    public SigningService? SelectActiveService()
    {
        if (!SigningSelector.Initialized)
        {
            // Blocks the caller until plugin lookup finishes; running it through Task.Run avoids
            // resuming on a blocked UI context.
            Task.Run(() => this.Initialize()).Wait();
        }

        if (NoActivePlugins)
            return null;

        // Identifiers are matched here by exact case, while IsServiceActive compares them
        // case-insensitively; ActiveIntegrationId keeps the casing of the constant it was given.
        return ActiveIntegrationId switch
        {
            StaticIntegrationIDs.SigniflowIntegrationId => new SigniflowService.SigniflowService(),
            StaticIntegrationIDs.DocuSignIntegrationId => new DocuSignService.DocuSignService(),
            _ => null,
        };
    }

    /// <summary>
    /// Asynchronous method used by the SytaBex client to select the active signing service.
    /// </summary>
    /// <returns></returns>
    internal async Task<SigningService?> SelectActiveServiceAsync()
    {
        if (!SigningSelector.Initialized)
        {
            await this.Initialize();
        }

        if (NoActivePlugins)
            return null;

        return this.SelectActiveService();
    }

    internal async Task Initialize(bool reinitialize = false)
    {
        if (SigningSelector.Initialized && !reinitialize)
            return;

        // The lookup sets Initialized itself, and a failed lookup leaves it as it was.
        await this.DetermineActiveDocSigningPlugin();
    }

    /// <summary>
    /// Looks up the active plugins and records the first supported document signing plugin.
    /// </summary>
    /// <returns></returns>
    internal async Task DetermineActiveDocSigningPlugin()
    {
        // After a lookup that found no plugins, the lookup is not repeated even when reinitialize
        // is requested.
        if (SigningSelector.Initialized && NoActivePlugins)
            return;

        try
        {
            var plugins = await Global.APIClient.Plugins.GetActivePlugins();

            if(plugins is null || plugins.Count() == 0) 
            {
            }
            else
            {
                // The order sets precedence: when both plugins are active, the first identifier
                // checked wins.
                if(this.IsServiceActive(StaticIntegrationIDs.DocuSignIntegrationId, plugins))
                    return;
                if(this.IsServiceActive(StaticIntegrationIDs.SigniflowIntegrationId, plugins))
                    return;
            }
        }
        catch
        {
            // A failed lookup records nothing, so the lookup is tried again on a later call.
            return;
        }

        // Reached when no supported plugin matched, or when the lookup returned nothing.
        NoActivePlugins = true;
        SigningSelector.Initialized = true;

    }

    private bool IsServiceActive(string integrationId, IEnumerable<SytaBex.Models.Plugins.Plugin> activePlugins)
    {
        if(activePlugins.Any(p => String.Equals(p.Identifier, integrationId, StringComparison.OrdinalIgnoreCase)))
        {
            ActiveIntegrationId = integrationId;
            NoActivePlugins = false;
            SigningSelector.Initialized = true;
            return true;
        }
        return false;
    }
}
