/*
 * Wraps one QuoteHeaderWithTags for a stage board card. Most fields are exposed as read-only
 * shortcuts, and a few writable properties store straight into the wrapped model. The commands and
 * methods call the API client to archive or restore, toggle tags, attach or detach users, delete,
 * or change stage. Their failures are turned into session notifications instead of being rethrown.
 * Tags and attached users are kept in observable collections built from the model; attached users
 * are built lazily on first read and rebuilt after each attach or detach.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SytaBex.Models;
using Prism.Commands;
using Quoter.DashBoard.Widgets.StageBoard.Filters;
using System.Windows.Input;
using System.Threading.Tasks;
using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Exceptions;
using Quoter.Events;
using Quoter.Tags;
using Quoter.UtilityClasses;

namespace Quoter.DashBoard.Widgets.StageBoard
{
    public class StageBoardQuoteViewModel : ViewModel
    {
        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public ProfileImageValueResolver ProfileImage { get; set; } = new(ProfileImageValueResolver.ProfileImageType.User);

        /// <summary>
        /// Uses an empty model so the accessors have an object to read. ProfileImage.ID is not set
        /// here, and Tags stays null.
        /// </summary>
        public StageBoardQuoteViewModel()
        {
            _quote = new QuoteHeaderWithTags();

        }

        public StageBoardQuoteViewModel(QuoteHeaderWithTags quote) 
        {
            _quote = quote;
            ProfileImage.ID = quote.fidUser;
            
            // When the quote has no tags (null or empty list), Tags stays null; AddTag and
            // ToggleTagCommandExecute create the collection when it is needed.
            if (quote.Tags?.Count > 0)
            {
                this.Tags = new ObservableCollection<TagViewModel>();
                foreach (var t in quote.Tags)
                    this.Tags.Add(new TagViewModel(t));

            }
        }

        #region Properties

        private QuoteHeaderWithTags _quote;
        /// <summary>
        /// The shortcut properties below read _quote on every get, so they always reflect whichever
        /// model was assigned last, including the header returned by attach or detach.
        /// </summary>
        public QuoteHeaderWithTags Quote
        {
            get => _quote;
            set => SetValue(ref _quote, value);
        }

        //Quick accessors to quote model properties
        public string QuoteNumber => _quote.QuoteNumber;
        public string ClientName => _quote.ClientName;
        public double Turnover => _quote.SalesPrice;
        public double GrossProfit => _quote.GrossProfit;
        public double Monthly => _quote.MonthlyPrice;
        public double OnceOff => _quote.OnceOffPrice;
        public double BasePrice => _quote.BasePrice;
        public double Settlements => _quote.Settlements;
        public string StageName => _quote.Stage?.Stage?.Name;
        public string Reference => _quote.Reference;
        public DateTime? Created => _quote.Created;
        public DateTime? LastModified => _quote.Modified;
        public DateTime? ExpectedClosure
        {
            get => _quote.ExpectedClosureDate;
            // These writable properties have no backing field; the callback stores the value in
            // the wrapped model itself.
            set => SetValueIfChanged
            (
                _quote.ExpectedClosureDate, 
                value, 
                v => _quote.ExpectedClosureDate = v
            );
        }

        public int? ClosurePercentage
        {
            get => _quote.ClosurePercentage;
            set => SetValueIfChanged
            (
                _quote.ClosurePercentage,
                value,  
                v =>
                {
                    _quote.ClosurePercentage = v;
                    // Only a non-null value is sent to the server; clearing the percentage changes
                    // it locally only. Task.Run does not wait, so the setter returns before the
                    // server answers, and the local value stays set even if the call then fails.
                    if (_quote.ClosurePercentage.HasValue)
                    {
                        Task.Run(async () =>
                        {
                            try
                            {
                                await Global.Session.SetQuoteClosurePercent(_quote.idQuote, _quote.ClosurePercentage.GetValueOrDefault());
                            }
                            catch (NoAccessException)
                            {
                                // Only an access refusal is shown to the user, as a notification
                                // passed to RemoveAfter(5); any other exception ends the
                                // background task without notice.
                                Global.Session.AddNotification(new NotificationMessage("Error", $"You do not have access to set the closure percentage for quote {this.QuoteNumber}")).RemoveAfter(5);
                            }
                            catch (Exception)
                            {

                            }
                        });
                        
                    }
                }, 
                nameof(this.ClosurePercentage)
            );
        }
        public bool Archived
        {
            get => _quote.Archived;
            set => SetValueIfChanged
            (
                _quote.Archived,
                value,
                v => _quote.Archived = v
            );
        }

        
        public QuoteStage Stage
        {
            get => _quote.Stage;
            set => SetValueIfChanged(_quote.Stage, value, v => _quote.Stage = v);
        }

        private ObservableCollection<TagViewModel> _Tags;
        public ObservableCollection<TagViewModel> Tags
        {
            get => _Tags;
            set => SetValue(ref _Tags, value);
        }

        private ObservableCollection<UserFilterSourceItem> _AttachedUsers;
        public ObservableCollection<UserFilterSourceItem>? AttachedUsers
        {
            get
            {
                // PopulateAttachedUsersFromQuoteHeader assigns a collection only when the model
                // has at least one attached user. With none, this getter returns null and tries
                // again on the next read.
                if(_AttachedUsers == null)
                {
                    PopulateAttachedUsersFromQuoteHeader();
                }
                return _AttachedUsers;
            }
            set => SetValue(ref _AttachedUsers, value);
        } 

        public object TagVisibilityBinding => this;
        #endregion

        #region Commands
        private ICommand _ToggleArchiveCommand;
        /// <summary>
        /// Archives or restores the quote
        /// </summary>
        public ICommand ToggleArchiveCommand
        {
            // ??= builds the command on the first get and returns that same instance afterwards.
            get => _ToggleArchiveCommand ??= new DelegateCommand(async () => await ToggleArchiveCommandExecute());
        }
        private async Task ToggleArchiveCommandExecute()
        {
            try
            {
                // The new state is taken from the server's reply, not simply flipped. For example,
                // if Archived is true, RestoreFromArchive is called, and a reply with Archived
                // false sets the property to false.
                bool archived = false;
                if (this.Archived)
                {
                    var result = await Global.APIClient.Quotes.RestoreFromArchive(this._quote.idQuote);
                    archived = result.Archived;
                }
                else
                {
                    var result = await Global.APIClient.Quotes.Archive(this._quote.idQuote);
                    archived = result.Archived;
                }

                this.Archived = archived;
            }
            catch (APICommunicationException ex)
            {
                string errorResponse = await ex.GetResponseErrorMessageAsync();
                // Quote.Archived still holds the state from before the attempt, because the
                // assignment to Archived was skipped. A failed restore of an archived quote is
                // therefore reported as "restoring".
                Global.Session.AddNotification(new NotificationMessage($"Failed {(this.Quote.Archived ? "restoring" : "archiving")} {this.QuoteNumber}", $"{ex.Message}; {errorResponse}")).RemoveAfter(5);
            }
            catch (Exception ex)
            {
                Global.Session.AddNotification(new NotificationMessage($"Failed {(this.Quote.Archived ? "restoring" : "archiving")} {this.QuoteNumber}", $"{ex.Message}")).RemoveAfter(5);
            }
        }


        private ICommand _ToggleTagCommand;
        /// <summary>
        /// Adds or removes a tag
        /// </summary>
        public ICommand ToggleTagCommand
        {
            get => _ToggleTagCommand ??= new DelegateCommand<TagViewModel>(async t => await ToggleTagCommandExecute(t));
        }
        public async Task ToggleTagCommandExecute(TagViewModel tag)
        {
            TagManagement tagManagement = new TagManagement();
            // TagManagement is handed the live Tags collection, so a collection is created first
            // if the quote had no tags.
            if (_Tags == null)
                Tags = new ObservableCollection<TagViewModel>();

            await tagManagement.ToggleTagForQuote
            (
                _quote.idQuote,
                this.QuoteNumber,
                tag,
                this.Tags
            );
        }


        private ICommand _ToggleUserAttachCommand;
        /// <summary>
        /// Adds or removes a user
        /// </summary>
        public ICommand ToggleUserAttachCommand
        {
            get => _ToggleUserAttachCommand ??= new DelegateCommand<UserFilterSourceItem?>(async t => await ToggleUserAttachCommand_Execute(t));
        }
        public async Task ToggleUserAttachCommand_Execute(UserFilterSourceItem? userItem)
        {
            try
            {
                // Whether to attach or detach depends on the model's current AttachedUsers list
                // containing this user ID. Either call returns an updated header, which replaces
                // Quote.
                int userId = userItem.User.UserID;
                if(_quote.AttachedUsers!=null && _quote.AttachedUsers.Any(u=>u.UserID == userId))
                {
                    Quote = await Global.APIClient.Quotes.DetachUser(_quote.QuoteNumber, userId);
                }
                else
                {
                    Quote = await Global.APIClient.Quotes.AttachUser(_quote.QuoteNumber, userId);
                }
                // Because _AttachedUsers is usually set by now, this rebuilds the collection even
                // when the new header lists no users. Detaching the last user therefore gives an
                // empty collection instead of a stale one.
                PopulateAttachedUsersFromQuoteHeader();

            }
            catch (APICommunicationException ex)
            {
                string? errorMessage = await ex.GetResponseErrorMessageAsync();
                Logger.Error(ex, $"Unable to toggle user {userItem.User.Email} attached to {_quote.QuoteNumber}: {errorMessage}");
                Global.Session.AddNotification(new NotificationMessage("Error", $"Unable to toggle user {userItem.User.Email} attached to {_quote.QuoteNumber}: {errorMessage}"));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Unable to toggle user {userItem.User.Email} attached to {_quote.QuoteNumber}");
                Global.Session.AddNotification(new NotificationMessage("Error", $"Unable to toggle user {userItem.User.Email} attached to {_quote.QuoteNumber}: {ex.Message}"));
            }
        }

        private void PopulateAttachedUsersFromQuoteHeader()
        {
            // A collection is built when one already exists (a refresh) or when the model lists at
            // least one user; otherwise _AttachedUsers is left untouched.
            if(_AttachedUsers!=null || (_quote.AttachedUsers!=null && _quote.AttachedUsers.Count > 0))
            {
                ObservableCollection<UserFilterSourceItem> attachedUsers = new ObservableCollection<UserFilterSourceItem>();
                if (_quote.AttachedUsers != null)
                {
                    foreach(var attachedUser in _quote.AttachedUsers)
                    {
                        attachedUsers.Add(new UserFilterSourceItem(attachedUser));
                    }
                }
                AttachedUsers = attachedUsers;
            }
        }

        private ICommand _DeleteCommand;
        public ICommand DeleteCommand
        {
            get => _DeleteCommand ??= new DelegateCommand(async () => await DeleteQuoteCommandExecute());
        }
        private async Task DeleteQuoteCommandExecute()
        {
            try
            {
                await Global.APIClient.Quotes.Delete(Quote.idQuote);
                // QuoteDeleted is published only after the API delete succeeds, carrying the quote
                // ID. This view model does not remove itself from any list.
                Global.EventAggregator.GetEvent<QuoteDeleted>().Publish(Quote.idQuote);
            }
            catch (APICommunicationException ex)
            {
                string errorContent = await ex.GetResponseErrorMessageAsync();
                Global.Session.AddNotification(new NotificationMessage("Delete quote", "Deleting " + Quote.QuoteNumber + " was unsuccessful: " + errorContent));
            }
            catch (Exception ex)
            {
                Global.Session.AddNotification(new NotificationMessage("Delete quote", "Deleting " + Quote.QuoteNumber + " was unsuccessful: " + ex.Message));
            }
        }
        #endregion

        /// <summary>
        /// Adds the tag only to the local collection, without an API call, and returns the same
        /// instance.
        /// </summary>
        public TagViewModel AddTag(TagViewModel tag)
        {
            if (this.Tags == null)
                this.Tags = new ObservableCollection<TagViewModel>();

            this.Tags.Add(tag);
            return tag;
        }


        /// <summary>
        /// Returns true and updates Stage only when the mover returns a new QuoteStage. It returns
        /// false when the mover returns null or when any exception is caught.
        /// </summary>
        public async Task<bool> TryMoveToNewStage(Stage newStage)
        {
            try
            {
                QuoteStageMover stageMover = new QuoteStageMover();
                // This is read inside the try block, so a quote without a Stage ends up in the
                // general catch and the method returns false.
                var currentStage = this.Stage.Stage;
                var stageUpdated = await stageMover.TryMoveToNewStage(this.Quote.idQuote, this.QuoteNumber, currentStage, newStage);
                if (stageUpdated!=null)
                {
                    this.Stage = stageUpdated;
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (APICommunicationException ex)
            {
                string errorResponse = await ex.GetResponseErrorMessageAsync();
                Global.Session.AddNotification(new NotificationMessage($"Failed moving {this.QuoteNumber}", $"{ex.Message}; {errorResponse}", 5));
                return false;
            }
            catch (Exception ex)
            {
                // StageName still reads the unchanged stage, because Stage is only assigned after
                // a successful move.
                Global.Session.AddNotification(new NotificationMessage($"Failed moving {this.QuoteNumber}", $"{ex.Message}; Quote has been moved back to {this.StageName}", 5));
                return false;
            }
        }
    }
}
