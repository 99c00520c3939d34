/*
 * View model for one news feed entry, bound to the UI through change notifications. Most setters
 * notify only when the value changes, while the early string and number properties notify on every
 * assignment. Profile images come through two paths: the ProfilePic getter asks ProfileImageCache
 * lazily, and RefreshProfileImage rebuilds the ProfileImage resolver. Both paths choose the team
 * image when TeamID is non-zero and otherwise the user from ProfilePicUserID. Instances compare
 * equal by ItemID through the non-generic IEqualityComparer.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Quoter.Extensions;
using SytaBex.Models.News;
using Quoter.UtilityClasses;

namespace Quoter.NewsFeed
{
    /// <summary>
    /// The comparer methods cast their arguments, so null or non-NewsItemViewModel arguments throw.
    /// </summary>
    internal class NewsItemViewModel : ViewModel, System.Collections.IEqualityComparer
    {

        /// <summary>
        /// Content, Likes, Comments, Timestamp, UserName and FormattedContent notify even when
        /// assigned an unchanged value, which Manager does on every merge.
        /// </summary>
        private string m_Content;
        public string Content
        {
            get { return m_Content; }
            set { m_Content = value; OnPropertyChanged("Content"); }
        }

        private int m_Likes;
        public int Likes
        {
            get { return m_Likes; }
            set { m_Likes = value; OnPropertyChanged("Likes"); }
        }

        private int m_Comments;
        public int Comments
        {
            get { return m_Comments; }
            set { m_Comments = value; OnPropertyChanged("Comments"); }
        }

        private DateTime m_Timestamp;
        public DateTime Timestamp
        {
            get { return m_Timestamp; }
            set { m_Timestamp = value; OnPropertyChanged("Timestamp"); }
        }

        private string m_UserName;
        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; OnPropertyChanged("UserName"); }
        }

        private string m_OriginalUserName;
        public string OriginalUserName
        {
            get { return m_OriginalUserName; }
            set
            {
                if (m_OriginalUserName != value)
                {
                    m_OriginalUserName = value;
                    OnPropertyChanged("OriginalUserName");
                }
            }
        }

        private string m_TeamName;
        public string TeamName
        {
            get { return m_TeamName; }
            set
            {
                if (m_TeamName != value)
                {
                    m_TeamName = value;
                    OnPropertyChanged("TeamName");
                }
            }
        }

        private string m_FormattedContent;
        public string FormattedContent
        {
            get { return m_FormattedContent; }
            set { m_FormattedContent = value; OnPropertyChanged("FormattedContent"); }
        }

        private BitmapImage? m_ProfilePic;
        public BitmapImage? ProfilePic
        {
            get
            {
                // A null or default image triggers a cache request on every read until a real
                // image replaces it.
                if (m_ProfilePic == null || m_ProfilePic == ProfileImageCache.DefaultUserImage)
                {
                    // this will set m_ProfilePic & get an image asynchronously
                    if (TeamID == 0)
                        ProfileImageCache.LoadUserImage(ProfilePicUserID, ProfilePicUserEmail, this, nameof(ProfilePic));
                    else
                        ProfileImageCache.LoadTeamImage(TeamID, this, nameof(ProfilePic));
                }

                return m_ProfilePic;
            }
            set
            {
                // Compares by reference, so assigning the same image instance raises no
                // notification.
                if (m_ProfilePic == value) return;
                m_ProfilePic = value;
                OnPropertyChanged(nameof(ProfilePic));
            }
        }

        private bool m_Liked;
        public bool Liked
        {
            get { return m_Liked; }
            set
            {
                if (m_Liked != value)
                {
                    m_Liked = value;
                    OnPropertyChanged("Liked");
                }
            }
        }

        private string m_FuzzyTime;
        public string FuzzyTime
        {
            get { return m_FuzzyTime; }
            set
            {
                if (m_FuzzyTime != value)
                {
                    m_FuzzyTime = value;
                    OnPropertyChanged("FuzzyTime");
                }
            }
        }

        private bool m_Hidden;
        public bool Hidden
        {
            get { return m_Hidden; }
            set
            {
                if (m_Hidden != value)
                {
                    m_Hidden = value;
                    OnPropertyChanged("Hidden");
                }
            }
        }

        /// <summary>
        /// The comment box starts collapsed.
        /// </summary>
        private Visibility m_CommentBoxVisibility = Visibility.Collapsed;
        public Visibility CommentBoxVisibility
        {
            get { return m_CommentBoxVisibility; }
            set
            {
                if (m_CommentBoxVisibility != value)
                {
                    m_CommentBoxVisibility = value;
                    OnPropertyChanged("CommentBoxVisibility");
                }
            }
        }

        private ObservableCollection<CommentItemViewModel>? m_CommentList;
        public ObservableCollection<CommentItemViewModel>? CommentList
        {
            get { return m_CommentList; }
            set
            {
                if (m_CommentList != value)
                {
                    m_CommentList = value;
                    OnPropertyChanged("CommentList");
                }
            }
        }

        private NewsItemType m_ItemType;
        public NewsItemType ItemType
        {
            get { return m_ItemType; }
            set
            {
                if (m_ItemType != value)
                {
                    m_ItemType = value;
                    OnPropertyChanged("ItemType");
                }
            }
        }

        private int m_DataID;
        public int DataID
        {
            get { return m_DataID; }
            set
            {
                if (m_DataID != value)
                {
                    m_DataID = value;
                    OnPropertyChanged("DataID");
                }
            }
        }

        /// <summary>
        /// A plain field without notification; it is the identity used by Manager's dictionary, by
        /// Equals and by GetHashCode.
        /// </summary>
        internal int ItemID;

        /// <summary>
        /// The ID and email of the person who posted the news item - for profile pic fetching
        /// </summary>
        public string? UserEmail { get; set; }
        private int _userId;
        public int UserID
        {
            get => _userId;
            set => this.SetValueIfChanged(ref _userId, value);
        }

        private int _origUserId;
        public int OrigUserID
        {
            get => _origUserId;
            set => this.SetValueIfChanged(ref _origUserId, value);
        }

        public string? OrigUserEmail { get; set; }


        private int _teamId;
        public int TeamID
        {
            get => _teamId;
            set => this.SetValueIfChanged(ref _teamId, value);
        }

        /// <summary>
        /// The original poster's picture takes precedence. With OrigUserID 42 and UserID 7, user 42
        /// and OrigUserEmail are used.
        /// </summary>
        internal int ProfilePicUserID => OrigUserID != 0 ? OrigUserID : UserID;
        internal string? ProfilePicUserEmail => OrigUserID != 0 ? OrigUserEmail : UserEmail;

        /// <summary>
        /// Plain fields read by Manager.ApplyContentFormat; changing them does not refresh
        /// FormattedContent, which the caller must reassign.
        /// </summary>
        internal int TypeID;
        internal double Value;

        /// <summary>
        /// Starts as a user resolver with id 0 until RefreshProfileImage sets the real target.
        /// </summary>
        private ProfileImageValueResolver _profileImage = new ProfileImageValueResolver(ProfileImageValueResolver.ProfileImageType.User, 0);
        public ProfileImageValueResolver ProfileImage
        {
            get => _profileImage;
            set
            {
                if (_profileImage == value) return;
                _profileImage = value;
                OnPropertyChanged();
            }
        }

        private string? _profileImageDebugText;
        public string? ProfileImageDebugText
        { 
            get => _profileImageDebugText; 
            set
            {
                if (_profileImageDebugText == value) return; 
                _profileImageDebugText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Updates the debug text every time but replaces the resolver only when its kind or id
        /// differs. An unchanged item keeps the same instance, so no notification is raised for it.
        /// </summary>
        internal void RefreshProfileImage()
        {
            if (TeamID != 0)
            {
                ProfileImageDebugText = $"[newsfeed id: {ItemID}] (item is for user {UserID}) image: team {TeamID}";
                if (ProfileImage == null || ProfileImage.ImageType != ProfileImageValueResolver.ProfileImageType.Team || ProfileImage.ID != TeamID)
                {
                    ProfileImage = new ProfileImageValueResolver(ProfileImageValueResolver.ProfileImageType.Team, 0) { ID = TeamID };
                }
            }
            else
            {
                ProfileImageDebugText = $"[newsfeed id: {ItemID}] (item is for user {UserID}) image: user {ProfilePicUserID}";
                if (ProfileImage == null || ProfileImage.ImageType != ProfileImageValueResolver.ProfileImageType.User || ProfileImage.ID != ProfilePicUserID)
                {
                    ProfileImage = new ProfileImageValueResolver(ProfileImageValueResolver.ProfileImageType.User, 0) { ID = ProfilePicUserID };
                }
            }
        }

        internal void EnsureCommentsList()
        {
            // Created lazily; Manager calls this before adding comments, because the list stays
            // null for items that never had any.
            if (CommentList == null) CommentList = new ObservableCollection<CommentItemViewModel>();
        }

        public bool Equals(object? x, object? y)
        {
            // Two items are equal when their ItemIDs match, whatever their other fields hold.
            return ((NewsItemViewModel)x).ItemID == ((NewsItemViewModel)y).ItemID;
        }

        public int GetHashCode(object obj)
        {
            return ((NewsItemViewModel)obj).ItemID.GetHashCode();
        }
    }
}
