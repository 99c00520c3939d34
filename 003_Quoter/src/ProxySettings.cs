/*
 * Loads the saved alternate server, proxy and update server settings into this window's controls,
 * checks the edits on save and writes them back to QuoterSettings.Settings. The constructor fills
 * the alternate server drop-down from the saved list, and Window_Loaded sets each control from the
 * current settings. buttonSave_Click checks the update server first, then the alternate server,
 * then the proxy, and returns at the first failure after showing a warning. On success it applies
 * the proxy to the whole process, recreates the session and points the API client at the newly
 * chosen server before closing.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;

using Quoter.Properties;

namespace Quoter
{
    /** **********************************************************************************************
     * <summary>
     * 		Window for the proxy, alternate server and update server settings.  </summary>
     * *********************************************************************************************
     */  
    public partial class ProxySettings : Window
    {
        Quoter.UtilityClasses.ServerShortCodeMapping serverShortCodeMapping = new Quoter.UtilityClasses.ServerShortCodeMapping();

        /** *******************************************************************************************
         * 		This constructor fills the list of known alternate servers.
         * *******************************************************************************************
         */ 
        public ProxySettings()
        {
            InitializeComponent();
            // If no list has been saved yet, the drop-down simply stays empty.
            var stringList = QuoterSettings.Settings.AlternativeServerList;

            if (stringList != null)
            {
                foreach (var str in stringList)
                {
                    boxServerAddress.Items.Add(str);
                }
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {			
            Close();
        }

        /** **********************************************************************************************
         * 	This routine kicks when the user tries to do a Save.
         * **********************************************************************************************
         */ 
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            string altServerURL = boxUpdateServerAddress.Text.Trim();

            // The trimmed text is passed by ref, so SetServerURL can change the local value. A
            // false result ends the save before any setting has been written.
            if (HelperFunctions.SetServerURL(ref altServerURL) == false)
            {
                MessageBox.Show("Invalid update server address, please try again.",
                "Invalid Address", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var quoterSettings = QuoterSettings.Settings;

            if (checkUseAlternateServer.IsChecked == true)
            {
                string altServer = boxServerAddress.Text.Trim();
                // A null result means the address was rejected. The returned value, not the typed
                // text, is what gets stored and added to the list.
                string SelectedAltServer = HelperFunctions.ValidCQServerAddress(altServer);

                if (SelectedAltServer == null)
                {
                    MessageBox.Show("Invalid alternate server address, please try again.",
                    "Invalid Address", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                quoterSettings.AlternativeServer = SelectedAltServer;
                quoterSettings.UseAlternativeServer = true;

                // A null saved list is treated as empty. The match ignores case, so "Host" and
                // "host" count as one entry, and the list is only written back when a new entry is
                // added.
                var existingAlternateServerList = (quoterSettings.AlternativeServerList ?? new string[0]).ToList();

                if (!existingAlternateServerList.Exists(s => string.Equals(s, quoterSettings.AlternativeServer, StringComparison.OrdinalIgnoreCase)))
                {
                    existingAlternateServerList.Add(quoterSettings.AlternativeServer);
                    quoterSettings.AlternativeServerList = existingAlternateServerList.ToArray();
                }
            }
            else
            {
                quoterSettings.UseAlternativeServer = false;
            }

            if (checkUseProxy.IsChecked == true)
            {
                int iPort = 0;
                if (!int.TryParse(boxPort.Text, out iPort))
                {
                    MessageBox.Show("Please enter a valid number for the proxy port", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // IPEndPoint.MinPort is 0 and MaxPort is 65535, so only 1 to 65535 pass. For
                // example, 0 is rejected and 8080 is accepted.
                if (iPort <= IPEndPoint.MinPort || iPort > IPEndPoint.MaxPort)
                {
                    MessageBox.Show("Please enter a valid number for the proxy port", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (string.IsNullOrWhiteSpace(boxServer.Text))
                {
                    MessageBox.Show("Please enter a valid proxy server address", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                try
                {
                    // The resolved addresses are not used; the call only checks that the name
                    // resolves. Any exception, such as an unknown host, stops the save.
                    IPAddress[] addys = Dns.GetHostAddresses(boxServer.Text);
                }
                catch (Exception)
                {
                    MessageBox.Show("Unable to resolve proxy server address, please try again.",
                    "Invalid Address", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                quoterSettings.UseProxyServer = true;
                quoterSettings.ProxyServer = boxServer.Text;
                quoterSettings.ProxyPort = iPort;

                WebProxy proxy = new WebProxy(boxServer.Text, iPort);

                // IsChecked is a nullable bool. Only an explicit false clears the stored
                // credentials, and any other state, including null, stores the typed username and
                // password.
                if (checkUseAuthentication.IsChecked == false)
                {
                    quoterSettings.ProxyUsername = string.Empty;
                    quoterSettings.ProxyPassword = string.Empty;
                }
                else
                {
                    quoterSettings.ProxyUsername = boxUsername.Text;
                    quoterSettings.ProxyPassword = boxPassword.Password;
                    // An empty string is passed as the domain.
                    proxy.Credentials = new NetworkCredential(boxUsername.Text, boxPassword.Password, "");
                }

                // This replaces the default proxy for every later WebRequest and HttpClient in the
                // process, not just this window's.
                WebRequest.DefaultWebProxy = proxy;
                System.Net.Http.HttpClient.DefaultProxy = proxy;
            }
            else
            {
                // The process-wide defaults are only replaced when a proxy was on before. A
                // WebProxy with no address gives direct connections.
                if (quoterSettings.UseProxyServer == true)
                {
                    WebRequest.DefaultWebProxy = new WebProxy();
                    System.Net.Http.HttpClient.DefaultProxy = new WebProxy();
                }
                quoterSettings.UseProxyServer = false;
            }

            // this is needed to load the appropriate server
			Global.RecreateSession();

			// The base path is read after the settings above are written, so it reflects the
			// server chosen in this window. The stored token is cleared afterwards.
			string APIPath = HelperFunctions.GetAPIBasePath();
			Global.APIClient.WebService.SetBasePath( APIPath );
			Global.APIClient.WebService.ClearToken();

			Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var quoterSettings = QuoterSettings.Settings;

            checkUseAlternateServer.IsChecked = quoterSettings.UseAlternativeServer;
            boxServerAddress.Text = quoterSettings.AlternativeServer;

            checkUseProxy.IsChecked = quoterSettings.UseProxyServer;
            boxServer.Text = quoterSettings.ProxyServer;
            // A saved port of 0 shows as "0", which fails the port check if the proxy is enabled
            // on save.
            boxPort.Text = quoterSettings.ProxyPort.ToString();

            boxUpdateServerAddress.Text = HelperFunctions.GetServerURL();

            // Authentication is inferred from a non-empty stored username alone. A saved password
            // without a username leaves the box unticked and the fields blank.
            if (!string.IsNullOrEmpty(quoterSettings.ProxyUsername))
            {
                checkUseAuthentication.IsChecked = true;
                boxUsername.Text = quoterSettings.ProxyUsername;
                boxPassword.Password = quoterSettings.ProxyPassword;
            } 
        }
    }
}
