/*
 * Loads the company name, address, bank details and logo from the package's system resources into
 * an ExpandoObject that becomes the DataContext, and lets the user pick, shrink or clear a logo.
 * Done starts a BackgroundWorker that waits for any package download to finish. Only its
 * completion handler, back on the UI thread, writes the resources, sets the first-time setup flag,
 * saves the package and hides the control. PrepareToShow must run before Done, because formData
 * only gains its members there.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Dynamic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Quoter.InitialSetup
{
    /// <summary>
    /// Interaction logic for Wizard.xaml
    /// </summary>
    public partial class Wizard : UserControl
    {
        public Wizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Logo that the completion handler writes to the package; null means no logo, and it
        /// changes only on load, on a successful pick or on clear.
        /// </summary>
        BitmapImage bmiClientLogo = null;
        

        /// <summary>
        /// Dynamic bag whose CompanyName, Address and Banking members are created by PrepareToShow
        /// and edited through bindings; reading a member before it exists throws at runtime.
        /// </summary>
        dynamic formData = new ExpandoObject();

        internal void PrepareToShow()
        {
            formData.CompanyName = Global.Package.GetResourceText("CompanyName", qtPackageResource.PackageResouceType.System);
            formData.Address = Global.Package.GetResourceText("CompanyAddress", qtPackageResource.PackageResouceType.System);
            formData.Banking = Global.Package.GetResourceText("CompanyBankDetails", qtPackageResource.PackageResouceType.System);

            bmiClientLogo = Global.Package.GetResourceImage("CompanyLogo", qtPackageResource.PackageResouceType.System);
            if (bmiClientLogo != null)
            {
                // The control shows a clone, so the field and the displayed image are separate
                // instances.
                imgClientLogo.Source = bmiClientLogo.Clone();
                lblClickClearLogo.Visibility = Visibility.Visible;
            }

            this.DataContext = formData;

            BitmapImage imgSource;
            // The Pastel integration shows the menu icon capped at 100 pixels high; every other
            // integration shows the login banner.
            if (Global.IntegrationManager.IntegrationStyle == Quoter.Integration.IntegrationType.Pastel)
            {
                imgSource = HelperFunctions.TryGetBrandingImage("Branding\\Menu_Icon_2024.png");
                imgLogo.MaxHeight = 100;
            }
            else
            {
                imgSource = HelperFunctions.TryGetBrandingImage("Branding\\Login_Banner_2024.png");
            }

            imgLogo.Source = imgSource;

        }

        

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            // Collapsing only hides the wizard; nothing entered so far is saved.
            if (MessageBox.Show("Are you sure you want to cancel this First Time Setup?", "Really?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                this.Visibility = Visibility.Collapsed;
        }

        private void On_LabelClientLogo_Click(object sender, MouseButtonEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Filter = "Image Files|*.jpg;*.jpeg;*.bmp;*.ico;*.png";
            if (ofd.ShowDialog() == true)
            {
                try
                {
                    BitmapImage bmiNew = new BitmapImage();
                    bmiNew.BeginInit();
                    // Decoding at 256 pixels wide keeps the aspect ratio, and OnLoad reads the
                    // whole file during EndInit, so unreadable files throw inside the try and the
                    // file is not held open afterwards.
                    bmiNew.DecodePixelWidth = 256;
                    bmiNew.CacheOption = BitmapCacheOption.OnLoad;
                    bmiNew.UriSource = new Uri(ofd.FileName);
                    bmiNew.EndInit();

                    bmiNew = HelperFunctions.ClampBitmapImage(bmiNew, 256, 256);

                    // Freezing makes the displayed bitmap immutable; the field gets its own clone
                    // of it.
                    bmiNew.Freeze();

                    bmiClientLogo = bmiNew.Clone();
                    imgClientLogo.Source = null;
                    imgClientLogo.Source = bmiNew;
                    lblClickClearLogo.Visibility = Visibility.Visible;

                }
                catch (Exception)
                {

                    // On any failure the previous logo and field stay as they were.
                    MessageBox.Show("Unfortunately this file cannot be used a logo. Please try a different image file.", "Logo", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void On_LabelClientLogoClear_Click(object sender, MouseButtonEventArgs e)
        {
            imgClientLogo.Source = null;
            // With the field null, the completion handler passes null to SetResourceImage for the
            // logo.
            bmiClientLogo = null;
            lblClickClearLogo.Visibility = Visibility.Collapsed;
            
                lblClickLogo.Visibility = Visibility.Visible;
            
        }

        private void Done_Click(object sender, RoutedEventArgs e)
        {

            string companyName = formData.CompanyName;
            System.ComponentModel.BackgroundWorker Done_BW = new BackgroundWorker();
            Done_BW.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_DoWork);
            Done_BW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            Done_BW.RunWorkerAsync();


            // The indicator stays up until completion either collapses the whole control or hides
            // it after a failed save.
            stackWaiting.Visibility = Visibility.Visible;
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Blocks only the worker thread until the download signals the handle, so saving
            // starts after that; with no handle it goes straight on.
            if (Global.Session.DownloadingPackageWaitHandle != null) Global.Session.DownloadingPackageWaitHandle.WaitOne();

            // A fixed 700 ms pause after any wait, before the completion handler runs.
            Thread.Sleep(700);
        }

        /// <summary>
        /// Runs on the UI thread, where formData and the control can be used. If any step throws,
        /// the control stays visible, the waiting indicator is hidden and the user is told.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string companyName = formData.CompanyName;
            string companyAddress = formData.Address;
            string companyBanking = formData.Banking;
            try
            {
                Global.Package.SetResourceText("CompanyName", qtPackageResource.PackageResouceType.System, companyName);
                Global.Package.SetResourceText("CompanyAddress", qtPackageResource.PackageResouceType.System, companyAddress);
                Global.Package.SetResourceText("CompanyBankDetails", qtPackageResource.PackageResouceType.System, companyBanking);
                Global.Package.SetResourceImage("CompanyLogo", qtPackageResource.PackageResouceType.System, bmiClientLogo);
                // The flag is set to the text "1" after the company values and logo and before
                // Save, all inside the same try.
                Global.Package.SetResourceText("firsttimesetuprun", qtPackageResource.PackageResouceType.System, "1");
                Global.Package.Save(null, true, true);
                this.Visibility = Visibility.Collapsed;

            }
            catch (Exception ex)
            {
                stackWaiting.Visibility = Visibility.Collapsed;
                MessageBox.Show("The setup details could not be saved. " + ex.Message, "First Time Setup", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

        }

    }
}
