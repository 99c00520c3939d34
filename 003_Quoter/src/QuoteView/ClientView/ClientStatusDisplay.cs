/*
 * A TextBlock that rebuilds its Text from three dependency properties (Client, QuoteType and
 * NewClient). It also rebuilds when the bound client raises PropertyChanged. The status words
 * follow a fixed order of precedence, and the quote type is appended when it is set.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView.ClientView
{
    /// <summary>
    /// One line under the client picker telling what the quote's client is: new, prospective, on hold,
    /// its warning, or existing; followed by the quote's type.
    /// </summary>
    public class ClientStatusDisplay : TextBlock
    {
        public static readonly DependencyProperty ClientProperty = DependencyProperty.Register("Client", typeof(qtClient),
                                       typeof(ClientStatusDisplay), new PropertyMetadata(null, OnClientChanged));
        public static readonly DependencyProperty QuoteTypeProperty = DependencyProperty.Register("QuoteType", typeof(object),
                                       typeof(ClientStatusDisplay), new PropertyMetadata(null, OnStatusChanged));
        public static readonly DependencyProperty NewClientProperty = DependencyProperty.Register("NewClient", typeof(bool),
                                       typeof(ClientStatusDisplay), new PropertyMetadata(false, OnStatusChanged));

        public qtClient Client
        {
            get { return (qtClient)GetValue(ClientProperty); }
            set { SetValue(ClientProperty, value); }
        }

        public object QuoteType
        {
            get { return GetValue(QuoteTypeProperty); }
            set { SetValue(QuoteTypeProperty, value); }
        }

        public bool NewClient
        {
            get { return (bool)GetValue(NewClientProperty); }
            set { SetValue(NewClientProperty, value); }
        }

        /// <summary>
        /// Moves the PropertyChanged handler from the old client to the new one. This keeps the
        /// text current when fields on the same client object change. It also stops a replaced
        /// client from refreshing this display.
        /// </summary>
        private static void OnClientChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var display = (ClientStatusDisplay)d;
            if (e.OldValue is INotifyPropertyChanged oldClient)
                oldClient.PropertyChanged -= display.Client_PropertyChanged;
            if (e.NewValue is INotifyPropertyChanged newClient)
                newClient.PropertyChanged += display.Client_PropertyChanged;
            display.UpdateText();
        }

        private static void OnStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ClientStatusDisplay)d).UpdateText();
        }

        /// <summary>
        /// Rebuilds the text on any property change, whatever the property name is.
        /// </summary>
        private void Client_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            var client = Client;
            // Shows nothing until there is a client with a non-blank name.
            if (client == null || string.IsNullOrWhiteSpace(client.ClientName))
            {
                Text = string.Empty;
                return;
            }

            string status;
            // The first matching case wins. A client that is both on hold and prospective shows
            // "Client on hold". A warning is shown only when HasWarning is set and the message is
            // not blank; otherwise the check falls through to the prospective and existing cases.
            if (NewClient)
                status = "New client";
            else if (client.ClientOnHold)
                status = "Client on hold";
            else if (client.HasWarning && !string.IsNullOrWhiteSpace(client.WarningMessage))
                status = client.WarningMessage;
            else if (client.IsProspectiveClient)
                status = "Prospective client";
            else
                status = "Existing client";

            // QuoteType is formatted with its string form. For example, an existing client with a
            // QuoteType of "Service" gives "Existing client - Service quote".
            Text = QuoteType != null ? $"{status} - {QuoteType} quote" : status;
        }
    }
}
