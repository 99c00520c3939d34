/*
 * Wraps a qtUser for editing in the company admin UI and tracks unsaved edits in IsDirty. Its
 * commands save, detach, send a welcome email, reset the password and change the profile image.
 * Assigning UserData subscribes to the user's PropertyChanged: ordinary property changes mark the
 * view model dirty, while profile image notifications are filtered so the first resolved load is
 * not treated as an edit. Saving validates the user, sends the details for CompanyContext's
 * company, uploads a changed profile image in the background, and attaches a user flagged IsNew.
 * An idUser of 0 marks a user not yet stored, which several commands check before calling
 * Global.Session.
 */
using DataObjects.Web;
using Microsoft.Win32;
using Quoter.Extensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using System.Threading.Tasks;

namespace Quoter.CompanyAdmin.New.Models
{
    // this class is a wrapper, to expose UI elements that can only be bound to in the XAML, and a qtUser that is associated with the class.
    public class UserViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by any profile image edit, and cleared only after SetUserImage succeeds, so a later
        /// save retries the upload.
        /// </summary>
        bool m_bProfileImageChanged;
        /// <summary>
        /// Becomes true at the first resolved image notification, which is the initial load rather
        /// than a user edit.
        /// </summary>
        bool m_bProfileImageLoaded;

        qtUser m_userData = null;
        /// <summary>
        /// Assigning a different qtUser adds a handler to it; the value must not be null, because
        /// the handler is attached at once.
        /// </summary>
        public qtUser UserData
        {
            get => m_userData;
            set
            {
                if (value != m_userData)
                {
                    m_userData = value;
                    m_userData.PropertyChanged += (s, args) =>
                    {
                        if (args.PropertyName == nameof(m_userData.UserProfileImage))
                        {
                            // The first notification with a resolved image is the lazy load
                            // finishing, so it only records that the image is loaded.
                            if(m_userData.UserProfileImage.Resolved && !m_bProfileImageLoaded)
                            {
                                m_bProfileImageLoaded = true;
                                return;
                            }
                            // Later resolved images other than the default count as edits: the
                            // upload is flagged for the next save, and the shared cache is updated
                            // at once.
                            if (m_userData.UserProfileImage.Resolved && m_bProfileImageLoaded && m_userData.UserProfileImage.Value != ProfileImageCacheNew.DefaultUserImage) {

                                m_bProfileImageChanged = true;
                                IsDirty = true;
                                ProfileImageCacheNew.ReplaceUserImage(m_userData.idUser, m_userData.UserProfileImage.Value);
                            }
                        }
                        else
                            IsDirty = true;
                    };
                }
            }
        }

        /// <summary>
        /// True indicates that the content of the class has changed and needs saving, and that the 'save' command should be enabled
        /// </summary>
        bool m_IsDirty = false;
        internal CompanyViewModel CompanyContext { get; set; }
        internal bool IsNew { get; set; }
        /// <summary>
        /// The setter always raises PropertyChanged and re-queries SaveCommand, even for the same
        /// value, so the Save button re-runs CheckValidation after each edit.
        /// </summary>
        public bool IsDirty
        {
            get => m_IsDirty;
            set
            {
                m_IsDirty = value;
                OnPropertyChanged(nameof(IsDirty));
                SaveCommand.InvalidateCanExecute();
            }
        }

        /// <summary>
        /// Runs DataAnnotations validation on the qtUser. This overload leaves
        /// validateAllProperties false, so among property attributes only [Required] is checked.
        /// </summary>
        private bool CheckValidation()
        {
            //make sure the data is a valid state for submission
            ValidationContext context = new ValidationContext(m_userData, null, null);
            IList<ValidationResult> results = new List<ValidationResult>();
            return Validator.TryValidateObject(m_userData, context, results);
        }
        DelegateCommand m_SaveCommand = null;
        public DelegateCommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                    m_SaveCommand = new DelegateCommand(new Action<object>(SaveCommand_Execute), new Predicate<object>(SaveCommand_CanExecute));
                return m_SaveCommand;
            }
        }
        /// <summary>
        /// Order matters: details are saved first, and the image upload and company attach happen
        /// only if UpdateUserDetails succeeds.
        /// </summary>
        private void SaveCommand_Execute(object commandParameter)
        {
            if (CheckValidation())
            {
                if (Global.Session.UpdateUserDetails(UserData, CompanyContext.UniqueID))
                {
                    if (m_bProfileImageChanged)
                    {
                        // The upload runs as a background task and may finish after IsDirty is
                        // cleared below; the image is resolved first if it has not loaded yet.
                        Task.Run(async () =>
                        {
                            BitmapImage userProfileImage;

                            if (m_userData.UserProfileImage.Resolved)
                                userProfileImage = m_userData.UserProfileImage.Value;
                            else
                                userProfileImage = await m_userData.UserProfileImage.ResolveValueAsync();

                            // The default placeholder image is not uploaded.
                            if (userProfileImage != ProfileImageCacheNew.DefaultUserImage)
                            {
                                if (Global.Session.SetUserImage(m_userData, HelperFunctions.BytesFromImage(userProfileImage), "ProfilePic", ""))
                                {
                                    m_bProfileImageChanged = false;
                                }
                            }
                        });
                    }

                    // Cleared as soon as the details are saved, without waiting for the image
                    // upload.
                    IsDirty = false;
                    SaveCommand.InvalidateCanExecute();
                    // A user flagged IsNew is linked to the company after its first save. If
                    // attaching fails, IsNew stays true and the next save tries again.
                    if (IsNew)
                    {
                        if (Global.Session.AttachUserToCompany(UserData.idUser, CompanyContext.CompanyID, CompanyContext.UniqueID))
                        {
                            IsNew = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Enabled only while there are edits and the user passes validation.
        /// </summary>
        private bool SaveCommand_CanExecute(object commandParameter)
        {
            return IsDirty && CheckValidation();
        }


        DelegateCommand m_DetachCommand = null;
        public DelegateCommand DetachCommand
        {
            get
            {
                if (m_DetachCommand == null)
                    m_DetachCommand = new DelegateCommand(new Action<object>(DetachCommand_Execute));
                return m_DetachCommand;
            }
        }
        private void DetachCommand_Execute(object commandParameter)
        {

            if (MessageBox.Show($"Are you sure you want to detach {UserData.Email} from this company?", "Detach User?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // An unsaved user exists only in this list, so it is removed without a server
                // call.
                if (UserData.idUser == 0)
                {
                    CompanyContext.Users.Remove(this);
                    return;
                }

                // A stored user leaves the list only after DetachUser reports success.
                if (Global.Session.DetachUser(UserData.idUser, CompanyContext.UniqueID))
                {
                    CompanyContext.Users.Remove(this);
                }

            }

        }

        DelegateCommand m_SendWelcomeCommand = null;
        public DelegateCommand SendWelcomeCommand
        {
            get
            {
                if (m_SendWelcomeCommand == null)
                    m_SendWelcomeCommand = new DelegateCommand(new Action<object>(SendWelcomeCommand_Execute));
                return m_SendWelcomeCommand;
            }
        }
        private void SendWelcomeCommand_Execute(object commandParameter)
        {
            // The welcome email and the password reset need a stored user, identified by a
            // non-zero idUser.
            if (UserData.idUser != 0)
            {
                Global.Session.ResendWelcomeEmail(UserData.Email, UserData.FirstName);
            }
            else
            {
                MessageBox.Show("This user has not been added yet, please save the user first", "Not Yet", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        DelegateCommand m_ResetPasswordCommand = null;
        public DelegateCommand ResetPasswordCommand
        {
            get
            {
                if (m_ResetPasswordCommand == null)
                    m_ResetPasswordCommand = new DelegateCommand(new Action<object>(ResetPasswordCommand_Execute));
                return m_ResetPasswordCommand;
            }
        }
        private void ResetPasswordCommand_Execute(object commandParameter)
        {
            if (UserData.idUser != 0)
            {
                Global.Session.RequestPasswordReset(UserData.Email);
            }
            else
            {
                MessageBox.Show("This user has not been added yet, please save the user first", "Not Yet", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }



        DelegateCommand m_BrowseForImageCommand = null;
        public DelegateCommand BrowseForImageCommand
        {
            get
            {
                if (m_BrowseForImageCommand == null)
                    m_BrowseForImageCommand = new DelegateCommand(new Action<object>(BrowseForImageCommand_Execute));
                return m_BrowseForImageCommand;
            }
        }
        private void BrowseForImageCommand_Execute(object commandParameter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            if (openFileDialog.ShowDialog() == true)
            {
                // A null result leaves the current image untouched.
                BitmapImage newImage = MyExtensions.TrySafeCreateBitmapImage(new Uri(openFileDialog.FileName));

                if (newImage != null)
                {
                    newImage = HelperFunctions.ClampBitmapImage(newImage, 256, 256);

                    SetUserProfileImage(newImage);                  
                }
            }
        }

        DelegateCommand m_EditUserProfileImageCommand = null;

        public DelegateCommand EditUserProfileImageCommand
        {
            get
            {
                if (m_EditUserProfileImageCommand == null)
                    m_EditUserProfileImageCommand = new DelegateCommand(new Action<object>(EditUserProfileImageCommand_Execute));
                return m_EditUserProfileImageCommand;
            }
        }
        private void EditUserProfileImageCommand_Execute(object commandParameter)
        {
            // Opens the editor on the current image, which may be null; a null result applies
            // nothing.
            var result = Controls.ImageEditorWindow.EditImage(UserData?.UserProfileImage?.Value, null);

            if (result != null)
            {
                SetUserProfileImage(result);                    
            }

        }

        DelegateCommand m_ClearUserProfileImageCommand = null;

        public DelegateCommand ClearUserProfileImageCommand
        {
            get
            {
                if (m_ClearUserProfileImageCommand is null)
                    m_ClearUserProfileImageCommand = new DelegateCommand(new Action<object>(ClearUserProfileImageCommand_Execute));
                return m_ClearUserProfileImageCommand;
            }
        }
        private void ClearUserProfileImageCommand_Execute(object commandParameter)
        {
            // Passing null clears the image, and SetUserProfileImage then skips the cache update.
            SetUserProfileImage(null);
        }


        /// <summary>
        /// Does nothing when there is no user or no image holder. Otherwise it stores the image,
        /// flags it for upload on the next save and marks the view model dirty. The cache is
        /// updated only for a real image other than the default.
        /// </summary>
        private void SetUserProfileImage(BitmapImage image)
        {
            if (UserData?.UserProfileImage is null)
                return;

            UserData.UserProfileImage.SetValue(image);
            m_bProfileImageChanged = true;
            IsDirty = true;

            if (image is not null && image != ProfileImageCacheNew.DefaultUserImage)
                ProfileImageCacheNew.ReplaceUserImage(UserData.idUser, image);
        }
    }
}
