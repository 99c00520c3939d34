using System.Windows;

namespace Quoter.Subscriptions
{
    /// <summary>
    /// Interaction logic for CatalogDesigner.xaml: shows the catalogue chosen from the publish menu
    /// and publishes it to its subscribers.
    /// </summary>
    public partial class CatalogDesigner : Window
    {
        public CatalogDesigner()
        {
            InitializeComponent();
            DataContext = ViewModel;
        }

        public CatalogDesignerViewModel ViewModel { get; } = new CatalogDesignerViewModel();

        private async void buttonPublish_Click(object sender, RoutedEventArgs e)
        {
            buttonPublish.IsEnabled = false;
            try
            {
                await ViewModel.Publish();
            }
            finally
            {
                buttonPublish.IsEnabled = true;
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
