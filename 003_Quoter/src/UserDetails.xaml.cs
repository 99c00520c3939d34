/*
 * Runs a user-details dialog. At construction it loads the current user's SMTP settings and the
 * reminder-notification preferences into its controls. It lets the user replace, edit, clear or
 * drag in a profile photo. On OK it checks the email, then saves the tag setup, SMTP settings and
 * preferences, and closes. The user object comes from the window's DataContext, while the SMTP tab
 * binds to a dynamic object fetched here and written back in btnOK_Click. Each photo handler sets
 * ProfilePhotoChanged, and nothing in this class resets it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mime;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Quoter.Controls;
using Quoter.Extensions;
using Quoter.Tags;
using Telerik.Windows.Controls.Navigation;
using Clipboard = System.Windows.Clipboard;
using Quoter.Properties;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for UserDetails.xaml
    /// </summary>
    public partial class UserDetails : Telerik.Windows.Controls.RadWindow
    {
        public UserDetails()
        {
            RadWindowInteropHelper.SetShowInTaskbar(this, true);
            RadWindowInteropHelper.SetAllowTransparency(this, false);

            InitializeComponent();

            Header = "User Details";
            dynamic smtp = Global.OfflineManager.GetSMTPSettings(Global.User.idUser, Global.Session.UniqueCompanyID);
            // PasswordBox.Password cannot be data-bound, so it is filled by hand and read back on
            // OK; when _Valid is not true the box stays empty.
            if (smtp._Valid==true)
                passwordEmail.Password = smtp.Password;

            // The other SMTP fields bind to this dynamic object, and the same instance is saved on
            // OK.
            tabSMTP.DataContext = smtp;

            var userSettings = QuoterSettings.Settings;
            checkAutoCloseReminders.IsChecked = userSettings.AutoCloseReminderNotifications;
            checkHideReminderNotifications.IsChecked = userSettings.HideReminderNotifications;
        }

        internal bool ProfilePhotoChanged = false;

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Validate

            var user = DataContext as qtUser;
            // Returning here leaves the dialog open with nothing saved.
            if (string.IsNullOrWhiteSpace(user.Email))
            {
                MessageBox.Show("Please enter an email address.", "No Email Address", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            var vm = tagsGrid.Resources["VM"] as TagSetupControlViewModel;
            // Runs the tag save on the thread pool and blocks until it finishes. A false result
            // leaves the dialog open, with the SMTP settings and preferences unsaved.
            var result = Task.Run(async () => await vm.Save()).Result;
            if (!result) return;


            // The tag cache is cleared only after a successful tag save.
            new TagCache().Clear();

            dynamic smtp = tabSMTP.DataContext as System.Dynamic.ExpandoObject;
            // Copies the unbound password into the expando before it is persisted.
            smtp.Password = passwordEmail.Password;
            Global.OfflineManager.SaveSMTPSettings(tabSMTP.DataContext as System.Dynamic.ExpandoObject);

            var userSettings = QuoterSettings.Settings;
            userSettings.AutoCloseReminderNotifications = checkAutoCloseReminders.IsChecked.GetValueOrDefault();
            userSettings.HideReminderNotifications = checkHideReminderNotifications.IsChecked.GetValueOrDefault();

            this.DialogResult = true;
            this.Close();
        }

        private void btnProfilePic_Click(object sender, RoutedEventArgs e)
        {
            // Takes the user from the clicked element's data context; when none is found, no
            // dialog is shown.
            var user = sender.GetDataContextObject<qtUser>();
            if (user != null)
            {
                var dlg = new OpenFileDialog();
                dlg.Filter = "Image Files|*.jpg;*.bmp;*.png;*.jpeg";


                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    // The opened file stream is fully read during EndInit because of the OnLoad
                    // cache option.
                    var imagefile = SetProfileImage(File.OpenRead(dlg.FileName));
                    user.UserProfileImage.SetValue(imagefile);
                    ProfilePhotoChanged = true;
                }
            }
        }

        private void EditProfilePic_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var user = this.DataContext as qtUser;
            if (user == null)
                return;

            // A null result from the editor leaves the current image unchanged.
            var editImage = ImageEditorWindow.EditImage(user.UserProfileImage?.Value, null);
            if (editImage == null)
                return;

            user.UserProfileImage.SetValue(editImage);
            ProfilePhotoChanged = true;
        }

        private void ClearProfilePic_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var user = this.DataContext as qtUser;
            if (user == null)
                return;

            user.UserProfileImage.SetValue(null);
            ProfilePhotoChanged = true;
        }

        private BitmapImage SetProfileImage(Stream stream)
        {
            var bm = new BitmapImage();
            bm.BeginInit();
            // Decodes at a width of 256 with the height scaled to match, so a 1024x512 file
            // decodes to 256x128 before the 256x256 clamp.
            bm.DecodePixelWidth = 256;
            bm.CacheOption = BitmapCacheOption.OnLoad;
            bm.StreamSource = stream;
            bm.EndInit();
            bm = HelperFunctions.ClampBitmapImage(bm, 256, 256);

            return bm;
        }

        private void UserProfilePic_OnImageDragged(object sender, DragImageTargetBehavior.DragImageTargetEventArgs e)
        {
            // Dropped images go through the same decode-and-clamp path as opened files. Updated
            // tells the drag behavior that DraggedImage was replaced, and null bytes leave
            // everything unchanged.
            var bytes = HelperFunctions.BytesFromImage(e.DraggedImage);
            if (bytes != null)
            {
                var userimage = new MemoryStream(bytes);
                var newImage = SetProfileImage(userimage);
                e.DraggedImage = newImage;
                e.Updated = true;

                ProfilePhotoChanged = true;
            }
        }
    }
}
