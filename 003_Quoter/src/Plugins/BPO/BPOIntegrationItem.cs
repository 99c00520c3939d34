/*
 * Defines a BPO integration whose connection and posting options are stored through the base
 * class's setting store, keyed by property name. The constructor declares a daily "Sync" timer
 * event and a QuoteSaved event on the plugin. SaveSettings then keeps or strips QuoteSaved
 * according to PostSalesOrders before the base save runs. Activating the integration registers the
 * same timer with the server API, and TriggerResyncCommand asks the server to fire it at once.
 * Failures from both server calls become short-lived session notifications instead of being
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Utility;
using SytaBex.Models;
using SytaBex.Models.Plugins;
using Prism.Commands;
using Quoter.Extensions;

#pragma warning disable CS8618

namespace Quoter.Plugins.BPO;

public class BPOIntegrationItem : IntegrationItem
{
    /// <summary>
    /// Timer name shared by the constructor's event, RegisterEvents and TriggerResyncTimer. The
    /// server call in TriggerResyncTimer picks the timer by this name, so all three must agree.
    /// </summary>
    private const string RecurringResyncTimerName = "Sync";
    private const string DefaultPostToNucleusStage = "Post to Nucleus";
    private const string DefaultNucleusTagName = "Posted to Nucleus";

    public BPOIntegrationItem() : base("BPO",
        "Connected to BPO to retrieve client data and existing deal information, and push new deals as Sales Orders into BPO",
        "",
        Guid.Parse("5D7FB48E-0A90-43DF-A55B-C9CAFF9A8A52"))
    {
        ImageUri = "Plugins/BPO/nucleus-logo.png".ResourceUriFromPath();
        // Cron "0 23 * * *" means minute 0 of hour 23, every day.
        ActualPlugin.AddEvents(new PluginEvent
        {
            TimerName = RecurringResyncTimerName,
            Cron = "0 23 * * *",
            EventType = PluginEventType.SingleUser
        });
        // Added every time an instance is built. SaveSettings removes it again when
        // PostSalesOrders is off.
        ActualPlugin.AddEvents(PluginEventType.QuoteSaved);
        TriggerResyncCommand = new DelegateCommand(async () => await TriggerResyncTimer());
    }

    [MinLength(10)]
    public string? ApiEndpoint
    {
        // Each getter returns the supplied default (null here) when no value is stored under the
        // property's name.
        get => GetSettingValue<string?>(nameof(ApiEndpoint), null);
        set => SetSettingValue(nameof(ApiEndpoint), value);
    }
    
    [MinLength(1)]
    public string? UserName
    {
        get => GetSettingValue<string?>(nameof(UserName), null);
        set => SetSettingValue(nameof(UserName), value);
    }
    
    [Required]
    public string? Password
    {
        get => GetSettingValue<string?>(nameof(Password), null);
        // Unlike the other settings, the password is written with explicit plugin-settings storage
        // and encrypted protection.
        set => SetSettingValue(nameof(Password), value, 
            SettingsStorage.IntegrationSettingsStorage.PluginSettings, SettingsStorage.IntegrationSettingsProtection.Encrypted);
    }
    
    public bool PostSalesOrders
    {
        get => GetSettingValue(nameof(PostSalesOrders), false);
        set => SetSettingValue(nameof(PostSalesOrders), value);
    }
    
    public string? PostToNucleusStage
    {
        // Returns DefaultPostToNucleusStage when nothing is stored. ValidateSettings still rejects
        // a blank value when posting is enabled.
        get => GetSettingValue(nameof(PostToNucleusStage), DefaultPostToNucleusStage);
        set => SetSettingValue(nameof(PostToNucleusStage), value);
    }
    
    public string? NucleusQuoteEndpoint
    {
        get => GetSettingValue<string?>(nameof(NucleusQuoteEndpoint), null);
        set => SetSettingValue(nameof(NucleusQuoteEndpoint), value);
    }
    
    public string? NucleusQuoteEndpointHeaders
    {
        get => GetSettingValue<string?>(nameof(NucleusQuoteEndpointHeaders), null);
        set => SetSettingValue(nameof(NucleusQuoteEndpointHeaders), value);
    }
    
    public string? NucleusProfileIdentifier
    {
        get => GetSettingValue<string?>(nameof(NucleusProfileIdentifier), null);
        set => SetSettingValue(nameof(NucleusProfileIdentifier), value);
    }
    
    public string? NucleusProfileIdentifierField
    {
        get => GetSettingValue<string?>(nameof(NucleusProfileIdentifierField), null);
        set => SetSettingValue(nameof(NucleusProfileIdentifierField), value);
    }
    
    public string? NucleusBranchIdentifier
    {
        get => GetSettingValue<string?>(nameof(NucleusBranchIdentifier), null);
        set => SetSettingValue(nameof(NucleusBranchIdentifier), value);
    }
    
    public string? NucleusBranchIdentifierField
    {
        get => GetSettingValue<string?>(nameof(NucleusBranchIdentifierField), null);
        set => SetSettingValue(nameof(NucleusBranchIdentifierField), value);
    }
    
    public string? NucleusTagName
    {
        get => GetSettingValue(nameof(NucleusTagName), DefaultNucleusTagName);
        set => SetSettingValue(nameof(NucleusTagName), value);
    }
    
    public bool SyncCustomersFromNucleus
    {
        // Defaults to true, unlike the other boolean settings here.
        get => GetSettingValue(nameof(SyncCustomersFromNucleus), true);
        set => SetSettingValue(nameof(SyncCustomersFromNucleus), value);
    }
    
    public bool SyncPriceListsFromNucleus
    {
        get => GetSettingValue(nameof(SyncPriceListsFromNucleus), false);
        set => SetSettingValue(nameof(SyncPriceListsFromNucleus), value);
    }
    
    public ICommand TriggerResyncCommand { get; private set; }

    private async Task TriggerResyncTimer()
    {
        try
        {
            // Asks the server to fire the Sync timer now rather than waiting for its 23:00
            // schedule.
            await Global.APIClient.Plugins.TriggerTimerEvent(Identifier, RecurringResyncTimerName);
        }
        catch (APICommunicationException ex)
        {
            // Errors are shown as a notification that RemoveAfter(5) clears, instead of
            // propagating out of the async command.
            Global.Session.AddNotification(
                new NotificationMessage("Unable to Trigger Resync", ex.Message)).RemoveAfter(5);
        }
        catch (Exception ex)
        {
            Global.Session.AddNotification(
                new NotificationMessage("Unable to Trigger Resync", ex.Message)).RemoveAfter(5);
        }
    }
    
    public override async Task<bool> ValidateSettings()
    {
        // Missing posting settings are reported by throwing ValidationException, not by returning
        // false. The stage and the endpoint are checked only when PostSalesOrders is on, and base
        // validation runs only if both pass.
        if (PostSalesOrders)
        {
            if (string.IsNullOrWhiteSpace(PostToNucleusStage)) throw new System.ComponentModel.DataAnnotations.ValidationException("A stage to post on is required when posting quotes to Nucleus");
            if (string.IsNullOrWhiteSpace(NucleusQuoteEndpoint)) throw new System.ComponentModel.DataAnnotations.ValidationException("A Nucleus quote endpoint is required when posting quotes to Nucleus");
        }
        return await base.ValidateSettings();
    }

    public override async Task<bool> RegisterPlugin()
    {
        return await base.RegisterPlugin();
    }

    public override async Task ToggleActive()
    {
        // The base toggle runs first, so IsActive already reflects the new state. The timer is
        // registered only when switching on; switching off unregisters nothing here.
        await base.ToggleActive();
        if (IsActive) await RegisterEvents();
    }

    public override Task<bool> SaveSettings()
    {
        // If we're posting to Nucleus, make sure the integration is registered to get quote update events
        if (PostSalesOrders)
        {
            // The Any check keeps a second QuoteSaved entry from being added when one already
            // exists.
            if (ActualPlugin.Events is null || ActualPlugin.Events.Count == 0 || !ActualPlugin.Events.Any(e => e.EventType == PluginEventType.QuoteSaved))
            {
                ActualPlugin.AddEvents(PluginEventType.QuoteSaved);
            }
        }
        // Otherwise remove if there
        else
        {
            if (ActualPlugin.Events is not null && ActualPlugin.Events.Count > 0 && ActualPlugin.Events.Any(e => e.EventType == PluginEventType.QuoteSaved))
            {
                // Matches are copied with ToList before removal, so Events isn't modified while it
                // is being enumerated. Every QuoteSaved entry is removed, duplicates included.
                var remove = ActualPlugin.Events.Where(e => e.EventType == PluginEventType.QuoteSaved).ToList();
                foreach (var ev in remove)
                {
                    ActualPlugin.Events.Remove(ev);
                }
            }
        }

        // The event list is adjusted before this call, so the base save sees the updated events.
        return base.SaveSettings();
    }

    private async Task RegisterEvents()
    {
        try
        {
            // Uses the same timer name and cron schedule as the event declared in the constructor.
            await Global.APIClient.Plugins.RegisterTimerEvent(Identifier, new RecurringTimerEvent
            {
                Name = RecurringResyncTimerName,
                Cron = "0 23 * * *"
            });
        }
        catch (APICommunicationException ex)
        {
            Global.Session.AddNotification(
                new NotificationMessage("Unable to Register Events", ex.Message)).RemoveAfter(5);
        }
        catch (Exception ex)
        {
            Global.Session.AddNotification(
                new NotificationMessage("Unable to Register Events", ex.Message)).RemoveAfter(5);
        }
    }
}
