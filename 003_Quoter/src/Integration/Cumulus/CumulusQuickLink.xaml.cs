/*
 * A small window that shows the branding menu icon when it can be found and closes when OK is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Integration.Cumulus
{
    /// <summary>
    /// Interaction logic for CumulusQuickLink.xaml
    /// </summary>
    public partial class CumulusQuickLink : Window
    {
        public CumulusQuickLink()
        {
            InitializeComponent();

            var imgSource = HelperFunctions.TryGetBrandingImage("Menu_Icon_2024.png");
            // When no image is found, imgLogo keeps its existing Source.
            if(imgSource != null)
            {
                imgLogo.Source = imgSource;
            }

         
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
