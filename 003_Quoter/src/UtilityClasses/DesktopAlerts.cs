/*
 * Shows desktop alerts through one shared Telerik RadDesktopAlertManager, created on first use.
 * ShowDesktopAlert can be called from any thread: off the UI thread it calls itself again through
 * a blocking Dispatcher.Invoke, so the manager is only created and used on the UI thread. Each
 * alert takes its auto-close flag from user settings and colours its icon with the current theme's
 * header colour.
 */
using System;
using System.Windows;
using System.Windows.Input;
using FontAwesome5;
using Quoter.Properties;
using Telerik.Windows.Controls;

namespace Quoter.UtilityClasses
{
    public static class DesktopAlerts
    {
        /// <summary>
        /// ShowDuration is in milliseconds, so an alert that is allowed to auto-close stays for ten
        /// seconds.
        /// </summary>
        private const int ALERT_DURATION = 10000;
        private static RadDesktopAlertManager _alertManager;

        /// <summary>
        /// Called only on the UI thread, so the null check needs no locking.
        /// </summary>
        private static void PrepareDesktopAlertManager()
        {
            if(_alertManager == null) 
                _alertManager = new RadDesktopAlertManager { AlertsDistance = 10 };
        }

        public static void ShowDesktopAlert(string message, string title, EFontAwesomeIcon icon = EFontAwesomeIcon.Solid_Check, ICommand delegateCommand = null, object commandParameter = null)
        {
            // Invoke blocks the caller until the alert has been shown on the UI thread.
            if (Application.Current.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                // if this is not the main thread then invoke it on the main thread
                // ... ( recursion ) 
                Application.Current.Dispatcher.Invoke(delegate { ShowDesktopAlert(message, title, icon, delegateCommand, commandParameter); }); 
            } 
            else
            {
                PrepareDesktopAlertManager();
                var canAutoClose = QuoterSettings.Settings.AutoCloseReminderNotifications;

                // The converter returns the theme's header colour as a Brush, and the result
                // becomes the icon's foreground.
                var colour = (new ThemeAwareColourBehavior.ThemeColourConverter(ThemeAwareColourBehavior.ThemeColourConverter.ThemeColourSelection.Header)).Convert(QuoterSettings.Settings.Theme,
                    typeof (System.Windows.Media.Color), null, System.Globalization.CultureInfo.CurrentCulture) as System.Windows.Media.Brush;

                _alertManager.ShowAlert(new DesktopAlertParameters
                {
                    CanAutoClose = canAutoClose,
                    Content = message,
                    ShowDuration = ALERT_DURATION,
                    CanMove = false,
                    Header = title,
                    Icon = new FontAwesome5.ImageAwesome { Icon = icon, Foreground = colour},
                    IconColumnWidth = 30,
                    IconMargin =new Thickness(10,0,10,0),
                    Command = delegateCommand,
                    CommandParameter = commandParameter
                }, true);
            }
                
        }
    }
}
