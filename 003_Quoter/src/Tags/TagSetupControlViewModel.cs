/*
 * Holds the editable list of tags for one privacy mode and writes changes back through the API
 * client. LoadTags fetches tags from a TagCache, keeps those whose Private flag matches
 * PrivateOnly, sorts them by Sort and keeps a snapshot in _InitialList. Save compares the current
 * list with that snapshot to delete the tags that were removed, then bulk-saves the rest and takes
 * a new snapshot. Any change to the collection renumbers Sort to match each tag's position.
 * Failures are reported through ValidationError and IsValid rather than thrown.
 */
using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Quoter.Tags
{
    public class TagSetupControlViewModel : ViewModel
    {

        public TagSetupControlViewModel()
        {

        }

        ObservableCollection<TagViewModel> _Tags
        = new ObservableCollection<TagViewModel>();

        public ObservableCollection<TagViewModel> Tags
        {
            get => _Tags;
            set => SetValueIfChanged(ref _Tags, value);
        }

        private List<TagViewModel> _InitialList;

        private string _ValidationError;

        public string ValidationError
        {
            get => _ValidationError;
            set => SetValueIfChanged(ref _ValidationError, value);
        }

        private bool _IsValid = true;

        public bool IsValid
        {
            get => _IsValid;
            set => SetValueIfChanged(ref _IsValid, value);
        }

        private bool _PrivateOnly;

        public bool PrivateOnly
        {
            get => _PrivateOnly;
            set => SetValueIfChanged(ref _PrivateOnly, value);
        }

        private ICommand _DeleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                // Removal touches only the local collection and triggers renumbering. The
                // server-side delete happens in Save, which finds tags that are in _InitialList
                // but no longer in Tags.
                return _DeleteCommand ??= new DelegateCommand<TagViewModel>(t => this.Tags.Remove(t));

            }
        }

        TagCache _Cache = new TagCache();

        internal async Task LoadTags()
        {
            try
            {

                _Cache.Clear();

                var tagVms = (await _Cache.GetTagViewModelsAsync())
                        .Where(t => t.Private == PrivateOnly)
                        .OrderBy(t => t.Sort);

                var newCollection = new ObservableCollection<TagViewModel>();

                // The snapshot holds the same TagViewModel instances as Tags. As a result, Except
                // in Save flags only tags that were taken out of the collection, not tags that
                // were edited.
                _InitialList = new List<TagViewModel>(tagVms);

                foreach (var tvm in _InitialList)
                    newCollection.Add(tvm);

                this.Tags = newCollection;

                // The handler is attached after the collection is filled, so the initial adds do
                // not renumber tags.
                this.Tags.CollectionChanged += Tags_CollectionChanged;
            }
            catch (APICommunicationException ex)
            {
                var message = await ex.GetResponseErrorMessageAsync();

                this.ValidationError = message;
                this.IsValid = false;

            }
            catch (Exception ex)
            {
                this.ValidationError = ex.Message;
                this.IsValid = false;
            }
        }

        private void Tags_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.ApplySortIndicies();
        }


        /// <summary>
        /// Sort becomes the list position. For example, removing A from [A, B, C] gives B=0 and
        /// C=1.
        /// </summary>
        void ApplySortIndicies()
            {
            int ix = 0;
            foreach (var tag in this.Tags)
            {
                tag.Sort = ix++;
            }
        }

        internal async Task<bool> Save()
        {
            this.IsValid = true;

            // The tags load when their tab is first shown; never loaded, there is nothing to save.
            if (_InitialList == null) return true;

            // Sort is rewritten from the current order so the saved order matches the grid.
            this.ApplySortIndicies();

            try
            {
                // this will delete from the db immediately but not from our cache
                var deletedTags = _InitialList.Except(this.Tags);
                // Deletes run one at a time, before the bulk save. If one throws, the deletes
                // already done stay done, the bulk save is skipped and _InitialList keeps its old
                // contents.
                foreach (var deleted in deletedTags)
                {
                    await Global.APIClient.Tags.Delete(deleted.Id);

                }

                // we can only set the user one time
                foreach (var tag in this.Tags.Where(t => t.Id == 0 && PrivateOnly))
                {
                    tag.Tag.fidUser = Global.Session.UserID;
                }

                var tagsToSave = this.Tags.Select(t => t.Tag).ToArray();
                // Both new and existing tags go to the server in a single call.
                var savedTags = await Global.APIClient.Tags.CreateBulk(tagsToSave);

                // Results are copied back by index, which assumes the reply keeps the request's
                // order. The loop stops at the shorter length: with 3 tags and 2 results, the
                // third tag keeps its old Tag.
                for (int i = 0; i < this.Tags.Count && i < savedTags.Length; i++)
                {
                    this.Tags[i].Tag = savedTags[i];
                }

                // The new snapshot means the next Save deletes only tags removed after this point.
                _InitialList = new List<TagViewModel>(this.Tags);


                return true;

            }
            catch (APICommunicationException ex)
            {
                var errorMessage = await ex.GetResponseErrorMessageAsync();

                ValidationError = "Tag saving failed: " + errorMessage;
                IsValid = false;

                return false;
            }
            catch (Exception ex)
            {
                this.ValidationError = "Tag saving failed: " + ex.Message;
                this.IsValid = false;
                return false;
            }

        }

    }
}
