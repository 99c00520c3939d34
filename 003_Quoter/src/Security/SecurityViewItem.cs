/*
 * Wraps a SecurityObject for the security grid, adding a display name, a profile image resolver
 * and a Dirty flag. The flag is set automatically when most properties raise a change, and the
 * view model sends and clears it on save.
 */
using Newtonsoft.Json;
using Quoter.UtilityClasses;
using System.Runtime.CompilerServices;

namespace Quoter.Security
{
    /// <summary>
    /// Provides mechanism to set and retreive security information
    /// </summary>
    public class SecurityViewItem : SecurityObject
    {
        ProfileImageValueResolver m_ProfilePic;
        string m_Name;
        bool m_Dirty;

        public SecurityViewItem(int userId, string email) : base(userId)
        {
            Email = email;
            m_ProfilePic = new ProfileImageValueResolver(ProfileImageValueResolver.ProfileImageType.User) { ID = userId };

        }
        public SecurityViewItem(SecurityObject oBase) : base(oBase.UserID)
        {
            // Copies every public property of oBase's runtime type onto this item through
            // reflection.
            foreach (var prop in oBase.GetType().GetProperties())
            {
                var pi = oBase.GetType().GetProperty(prop.Name);
                pi.SetValue(this, prop.GetValue(oBase, null), null);

            }
            m_ProfilePic = new ProfileImageValueResolver(ProfileImageValueResolver.ProfileImageType.User) { ID = oBase.fidUser };

        }

        public ProfileImageValueResolver ProfilePic
        {
            get
            {
                return m_ProfilePic;
            }
            set
            {
                SetValueIfChanged(ref m_ProfilePic, value);
            }
        }
        public string Name
        {
            get { return m_Name; }
            set { SetValueIfChanged(ref m_Name, value); }
        }

        public bool Dirty
        {
            get { return m_Dirty; }
            set { SetValueIfChanged(ref m_Dirty, value); }
        }
        public new string Email
        {
            get { return base.Email; }
            set
            {
                if (base.Email != value)
                {
                    base.Email = value;
                    RaisePropertyChanged("Email");
                }
            }
        }

        internal void Save()
        {
        }

        public override void RaisePropertyChanged([CallerMemberName] string name = null)
        {
            // Any change raised for a name other than these five sets Dirty, so permission edits
            // are picked up for saving. Changes to display name, picture, identity, Email or Dirty
            // itself leave Dirty as it is.
            if (name != "ProfilePic" && name != "Name" && name != "Dirty" && name != "UserID" && name != "Email") Dirty = true;
            base.RaisePropertyChanged(name);
        }
    }
}
