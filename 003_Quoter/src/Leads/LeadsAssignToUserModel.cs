/*
 * Supplies the entries of the pool window's user combos: one model per user, with a display name,
 * a profile image and a filter mode, held in a collection that fills itself. The collection's
 * constructor adds fixed entries for Unassigned and, when asked, All and Anyone. It then starts a
 * background load that appends users, sorted by first name and then surname, on the dispatcher of
 * the thread that created the collection. Callers get the fixed entries at once and the users
 * later, followed by OnLoadedCallback when it is set.
 */
using SytaBex.ClientAPI.Caches;
using SytaBex.Models;
using DataObjects;
using Quoter.UtilityClasses;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Quoter.Leads
{
    public class LeadsAssignToUserModel : ViewModel
    {
        private int m_UserID = 0;
        /// <summary>
        /// Keeps the image resolver's ID equal to the user ID, so setting UserID also picks which
        /// profile image loads.
        /// </summary>
        public int UserID { get
            {
                return m_UserID;
            } set
            {
                m_UserID = value;
                this.Image.ID = value;
            }
        }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Fixed entries have an empty Surname, so their name ends in a space, such as "All ".
        /// </summary>
        public string Name
        {
            get
            {
                return $"{FirstName} {Surname}";
            }
        }

        private ProfileImageValueResolver m_Image = new ProfileImageValueResolver(ProfileImageValueResolver.ProfileImageType.User, 0);
        public ProfileImageValueResolver Image
        {
            get => m_Image;
            // A replacement resolver gets the current UserID, so the two stay in step whichever is
            // set last.
            set
            {
                SetValue(ref m_Image, value);
                m_Image.ID = UserID;
            }
        }

        /// <summary>
        /// Real users keep SpecificUser; only the fixed entries set another mode.
        /// </summary>
        public LeadFilterMode FilterMode { get; set; } = LeadFilterMode.SpecificUser;
    }

    public class LeadsToAssignUserList : ObservableCollection<LeadsAssignToUserModel>
    {
        /// <summary>
        /// Invoked on the dispatcher after the users are added, if it is set before loading
        /// finishes.
        /// </summary>
        public Action OnLoadedCallback = null;

        /// <summary>
        /// Captured on the constructing thread; background additions are marshalled back to it,
        /// which keeps changes to a bound collection on its UI thread.
        /// </summary>
        Dispatcher m_Dispatcher = Dispatcher.CurrentDispatcher;

        public LeadsToAssignUserList(bool includeUnassigned, bool allUsers = false, bool includeFilterOptions = false)
        {
            if (includeUnassigned)
            {
                // Sentinel IDs: 0 for Unassigned, -1 for All, -2 for Anyone; StartRefresh goes by
                // FilterMode, not by these IDs.
                this.Add(new LeadsAssignToUserModel() { UserID = 0, FirstName = "Unassigned", Surname = "", FilterMode = LeadFilterMode.Unassigned });
            }

            if (includeFilterOptions)
            {
                this.Add(new LeadsAssignToUserModel() { UserID = -1, FirstName = "All", Surname = "", FilterMode = LeadFilterMode.All});
                this.Add(new LeadsAssignToUserModel() { UserID = -2, FirstName = "Anyone", Surname = "", FilterMode = LeadFilterMode.Anyone });
            }

            // Not awaited: the constructor returns with only the fixed entries in place.
            if (allUsers)
                Task.Factory.StartNew(LoadAllUsers);
            else
                Task.Factory.StartNew(LoadUsers);

        }

        internal async Task LoadAllUsers()
        {
            // Any failure leaves only the fixed entries and skips OnLoadedCallback.
            try
            {
                var allUsers = await Global.APIClient.Users.GetUsers(CacheOption.None);

                // The await waits for the additions, so the callback runs after all users are
                // present.
                await m_Dispatcher.BeginInvoke(() => {
                    foreach (var user in allUsers.OrderBy(us => us.FirstName).ThenBy(us => us.Surname))
                    {
                        var source = new LeadsAssignToUserModel()
                        {
                            Email = user.Email,
                            FirstName = user.FirstName,
                            Surname = user.Surname,
                            UserID = user.UserID
                        };
                        this.Add(source);
                    }
                });

                if(OnLoadedCallback != null)
                    await m_Dispatcher.InvokeAsync(OnLoadedCallback);
            }
            catch(Exception e)
            {

            }
        }

        internal async Task LoadUsers()
        {
            try
            {
                // Lists the users of the session's company who may create quotes; each row becomes
                // a model through DataObjectBase.FromJson.
                string sql = $@"select uc.fidUser as UserID, FirstName, Surname, Email from users_companies uc 
inner join users u on u.idUser = uc.fidUser 
inner join security s on s.fidUser = u.idUser and s.fidCompany = uc.fidCompany
where uc.fidCompany = {Global.Session.CompanyID} and s.CreateQuotes = 1";

                // Runs on the background task, so the query does not block the UI thread.
                var rows = Global.Session.GenericQuery(sql);

                await m_Dispatcher.BeginInvoke(() =>
                {
                    // The models are built first and then added in name order, so the users appear
                    // sorted after the fixed entries.
                    var list = new List<LeadsAssignToUserModel>();
                    foreach (var row in rows)
                    {
                        var source = DataObjectBase.FromJson<LeadsAssignToUserModel>(row);
                        list.Add(source);
                    }

                    foreach (var user in list.OrderBy(us => us.FirstName).ThenBy(us => us.Surname))
                    {
                        this.Add(user);
                    }
                });

                if (OnLoadedCallback != null)
                    await m_Dispatcher.InvokeAsync(OnLoadedCallback);
            }
            catch (Exception e)
            {

            }
        }
    }
}
