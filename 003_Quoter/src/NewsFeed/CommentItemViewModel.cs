/*
 * Holds one comment's display data for data binding: the text, author name and id, creation time,
 * a fuzzy time string, the email and the profile picture. Each setter raises a change notification
 * only when the new value differs from the stored one. Reading ProfilePic asks ProfileImageCache
 * to load the user's image, using UserID and Email, whenever no picture or the cache's default
 * picture is held. Setting UserID also moves ProfileImage to the same id.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Quoter.UtilityClasses;

namespace Quoter.NewsFeed
{
    class CommentItemViewModel : ViewModelBase
    {
        private string m_Comment;
        private string m_UserName;
        private DateTime m_Created;
        private string m_FuzzyTime;
        private BitmapImage m_ProfilePic;
        private int m_UserID;
        /// <summary>
        /// These ids are plain fields, so changing them raises no change notification.
        /// </summary>
        internal int CommentID;
        internal int ItemID;

        public string Comment
        {
            get { return m_Comment; }

            set
            {
                if (m_Comment != value)
                {
                    m_Comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }
  
        public string UserName
        {
            get { return m_UserName; }

            set
            {
                if (m_UserName != value)
                {
                    m_UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }
        public DateTime Created
        {
            get { return m_Created; }

            set
            {
                if (m_Created != value)
                {
                    m_Created = value;
                    OnPropertyChanged("Created");
                }
            }

        }
        public string FuzzyTime
        {
            get
            {
                return m_FuzzyTime;
            }

            set
            {
                if (m_FuzzyTime != value)
                {
                    m_FuzzyTime = value;
                    OnPropertyChanged("FuzzyTime");
                }
            }
        }
        public BitmapImage ProfilePic
        {
            get
            {
                // Every read that finds no picture or the default picture sends a new load
                // request, passing this object and the property name. A read made before UserID
                // and Email are set passes their current values, for example UserID 0.
                if (m_ProfilePic == null || m_ProfilePic == ProfileImageCache.DefaultUserImage)
                    ProfileImageCache.LoadUserImage(UserID, this.Email, this, "ProfilePic");
                return m_ProfilePic;
            }

            set
            {
                if (m_ProfilePic != value)
                {
                    m_ProfilePic = value;
                    OnPropertyChanged("ProfilePic");
                }
            }
        }
        public int UserID
        {
            get { return m_UserID; }

            set
            {
                if (m_UserID != value)
                {
                    m_UserID = value;
                    // This line runs only when the id changes. Setting UserID to 0 on a new item
                    // skips it, and ProfileImage keeps the 0 it was created with.
                    ProfileImage.ID = value;
                    OnPropertyChanged("UserID");
                }
            }
        }
        public string Email { get; set; }

        /// <summary>
        /// This starts as a user image with id 0 and follows UserID through its setter.
        /// </summary>
        public ProfileImageValueResolver ProfileImage { get; set; } = new ProfileImageValueResolver(ProfileImageValueResolver.ProfileImageType.User, 0);
     }
}
