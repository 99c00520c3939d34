/*
 * Holds one user's team membership state for binding: identity, display details, the leader flag
 * and permission flags. Each settable property passes its new value through the base class setter.
 * The profile image is fetched from ProfileImageCacheNew when Image is read while still null, and
 * is written back through the Image setter once loaded. ApplyDefaultSettings derives permissions
 * from Leader, so callers set Leader first.
 */
using SytaBex.Models;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Quoter.CompanyAdmin.Teams
{
    public class TeamMemberViewModel : ViewModel
    {
        /// <summary>
        /// Used to match this member against the user list and to fetch its profile image.
        /// </summary>
        public int UserID { get; set; }
        /// <summary>
        /// Not assigned in this class. TeamsPage reads it to detach the member from its team when
        /// the member is dropped on the unallocated list.
        /// </summary>
        public TeamViewModel CurrentTeam { get; set; }

        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { SetValueIfChanged(ref m_Name, value, nameof(Name)); }
        }

        private string m_Email;
        public string Email
        {
            get { return m_Email; }
            set { SetValueIfChanged(ref m_Email, value, nameof(Email)); }
        }

        private bool m_Leader;
        public bool Leader
        {
            get { return m_Leader; }
            set { SetValueIfChanged(ref m_Leader, value, nameof(Leader)); }
        }

        private bool m_CanSeeMembers;
        public bool CanSeeMembers
        {
            get { return m_CanSeeMembers; }
            set { SetValueIfChanged(ref m_CanSeeMembers, value, nameof(CanSeeMembers)); }
        }

        private bool m_CanSeeCompany;
        public bool CanSeeCompany
        {
            get { return m_CanSeeCompany; }
            set { SetValueIfChanged(ref m_CanSeeCompany, value, nameof(CanSeeCompany)); }
        }

        private bool m_AddsToTargets;
        public bool AddsToTargets
        {
            get { return m_AddsToTargets; }
            set { SetValueIfChanged(ref m_AddsToTargets, value, nameof(AddsToTargets)); }
        }

        private bool m_AuthoriseQuotes;
        public bool AuthoriseQuotes
        {
            get { return m_AuthoriseQuotes; }
            set { SetValueIfChanged(ref m_AuthoriseQuotes, value, nameof(AuthoriseQuotes)); }
        }

        private bool m_AuthoriseCompanyQuotes;
        public bool AuthoriseCompanyQuotes
        {
            get { return m_AuthoriseCompanyQuotes; }
            set { SetValueIfChanged(ref m_AuthoriseCompanyQuotes, value, nameof(AuthoriseCompanyQuotes)); }
        }

        private bool m_CanOpenTeamQuote;
        public bool CanOpenTeamQuote
        {
            get { return m_CanOpenTeamQuote; }
            set { SetValueIfChanged(ref m_CanOpenTeamQuote, value, nameof(CanOpenTeamQuote)); }
        }

        private bool _NeedsApproval;
        public bool NeedsApproval
        {
            get { return _NeedsApproval; }
            set { SetValue(ref _NeedsApproval, value, nameof(NeedsApproval)); }
        }

        private BitmapImage m_Image;
        public BitmapImage Image
        {
            get
            {
                // The getter returns null at once and starts a background load; the image shows up
                // later, when the loaded value is assigned through the setter.
                if (m_Image == null)
                {
                    Task.Run(async () =>
                    {
                        var img = await ProfileImageCacheNew.UserImage(UserID);
                        Image = img;
                        return img;
                    });
                }
                return m_Image;
            }
            set { SetValueIfChanged(ref m_Image, value, nameof(Image)); }
        }

        /// <summary>
        /// Leaders get CanSeeMembers, AuthoriseQuotes and CanOpenTeamQuote, while ordinary members
        /// lose them. AddsToTargets becomes true for both. CanSeeCompany, AuthoriseCompanyQuotes
        /// and NeedsApproval keep their current values.
        /// </summary>
        internal void ApplyDefaultSettings()
        {
            CanSeeMembers = Leader;
            AuthoriseQuotes = Leader;
            CanOpenTeamQuote = Leader;
            AddsToTargets = true;
        }
    }
}
