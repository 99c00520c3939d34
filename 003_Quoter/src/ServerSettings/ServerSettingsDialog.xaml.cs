using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Quoter.Extensions;
using Quoter.UtilityClasses;
using NLog;

namespace Quoter.ServerSettings
{
    public partial class ServerSettingsDialog : RadWindow
    {
        private readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the loaded URL, then the saved one after a successful Save; callers read it once
        /// the dialog returns true.
        /// </summary>
        public string ServerPath;

        public ServerSettingsDialog()
        {
            InitializeComponent();
            
            if (!this.InDesignMode())
            {
                LoadSettings();
            }
        }
        private void LoadSettings()
        {
            ServerPath = HelperFunctions.GetServerURL();
            textServerAddress.Text = ServerPath;
        }
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            string providedAddress = textServerAddress.Text.Trim();
            string resolvedValidAddress = HelperFunctions.ValidCQServerAddress(providedAddress);

            if (resolvedValidAddress == null)
            {
                MessageBox.Show("Invalid address, please try again.");
                return;
            }
            
            if (!resolvedValidAddress.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) &&
                !resolvedValidAddress.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
            {
                resolvedValidAddress = "https://" + resolvedValidAddress;
            }

            if (await ValidateEnteredServerAddress(resolvedValidAddress))
            {
                string preferredAddress = await PreferHTTPS.TryUseHTTPS(resolvedValidAddress);

                // A null result from TryUseHTTPS is treated like an invalid address.
                if (preferredAddress != null &&
                    HelperFunctions.SetServerURL(ref preferredAddress))
                {
                    this.DialogResult = true;
                    ServerPath = preferredAddress;
                    this.Close();
                }
                else
                {
                    MessageBox.Show("Invalid address, please try again.");
                }
            }
            else
            {
                MessageBox.Show("Please ensure that you enter the server address provided to you in your welcome email.");
            }
        }

        private async Task<bool> ValidateEnteredServerAddress(string url)
        {
            try
            {
                using (HttpClient wc = new HttpClient())
                {
                    string callPath = url + "/quoterweb/service.asmx";
                    HttpResponseMessage response = await wc.GetAsync(callPath);
                    return response.IsSuccessStatusCode;
                }
            }
            catch (WebException)
            {
                return false;
            }
            catch (Exception)
            {
                // Any exception, such as a network error or malformed URI, counts as an
                // unreachable server rather than escaping the async void handler.
                return false;
            }
        }
    }
}
