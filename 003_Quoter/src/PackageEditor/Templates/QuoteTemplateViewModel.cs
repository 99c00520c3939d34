/*
 * Wraps a single package resource for the template editor, reading and writing its fields through
 * the view model base while carrying an access-control model for who may use the template. The
 * resource constructor parses the resource's comma-separated team and user id strings into int
 * arrays once. SaveTeams and SaveUsers go the other way, writing the access-control selection back
 * into the resource as strings. The parsed id arrays are not refreshed by those saves, so
 * AssignedTeamIDs and AssignedUserIDs keep the values read at construction.
 */
using System;
using System.CodeDom;
using System.Linq;
using Quoter.Extensions;
using Quoter.UtilityClasses;

namespace Quoter.PackageEditor.Templates
{
    public class QuoteTemplateViewModel : ViewModel
    {
        public AccessControlViewModel AccessControl { get; } = new AccessControlViewModel();

        /// <summary>
        /// Every bindable property below reads and writes straight through to this object, so edits
        /// land on the resource that Resource exposes.
        /// </summary>
        private qtPackageResource _resource;

        private int[] _assignedTeamIds = Array.Empty<int>();
        private int[] _assignedUserIds = Array.Empty<int>();

        public QuoteTemplateViewModel()
        {
            // A blank resource gives a template with empty name and access lists; both id arrays
            // stay at their empty defaults.
            _resource = new qtPackageResource();
        }

        public QuoteTemplateViewModel(qtPackageResource resource)
        {
            _assignedTeamIds = Array.Empty<int>();
            _assignedUserIds = Array.Empty<int>();
            AccessControl = new AccessControlViewModel();
            _resource = resource;
            // A null TeamsAccess yields an empty array through the null-conditional and ??; empty
            // entries are dropped, so "3,,7" becomes [3, 7]. int.Parse throws FormatException on
            // any non-numeric entry, so a malformed string fails construction.
            _assignedTeamIds = (resource.TeamsAccess
                ?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s))
                .ToArray() ?? Array.Empty<int>());

            // Parsed the same way as the team ids, with the same empty, null and non-numeric
            // behaviour.
            _assignedUserIds = (resource.UsersAccess
                ?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s))
                .ToArray() ?? Array.Empty<int>());
        }

        public string AvailableToText => AccessControl.AvailableToText;

        internal void TriggerTextChange() => AccessControl.RefreshAvailableToText();

        internal void SaveTeams()
        {
            //store the selected team ids to a string
            _resource.TeamsAccess = AccessControl.SerializeSelectedTeams();
        }

        internal void SaveUsers()
        {
            // Like SaveTeams, this updates only the resource string and not _assignedUserIds.
            _resource.UsersAccess = AccessControl.SerializeSelectedUsers();
        }

        internal int[] AssignedUserIDs => _assignedUserIds;
        internal int[] AssignedTeamIDs => _assignedTeamIds;

        public qtPackageResource Resource => _resource;

        public string Name
        {
            get => _resource.Name;
            // Each setter passes the current resource value, the new value and a lambda that
            // writes back to the resource, so the base class decides whether a change happened.
            set => SetValueIfChanged(_resource.Name, value, v => _resource.Name = v);
        }

        public string Description
        {
            get => _resource.Description;
            set => SetValueIfChanged(_resource.Description, value, v => _resource.Description = v);
        }

        public string Text
        {
            get => _resource.Text;
            set => SetValueIfChanged(_resource.Text, value, v => _resource.Text = v);
        }

        public string Category
        {
            get => _resource.Category;
            set => SetValueIfChanged(_resource.Category, value, v => _resource.Category = v);
        }

        public string HelpText
        {
            get => _resource.HelpText;
            set => SetValueIfChanged(_resource.HelpText, value, v => _resource.HelpText = v);
        }

        public string FilePath
        {
            get => _resource.FilePath;
            set => SetValueIfChanged(_resource.FilePath, value, v => _resource.FilePath = v);
        }

        public int? Sort
        {
            get => _resource.Sort;
            // Sort is nullable, so a template can be left without a sort position.
            set => SetValueIfChanged(_resource.Sort, value, v => _resource.Sort = v);
        }
    }
}
