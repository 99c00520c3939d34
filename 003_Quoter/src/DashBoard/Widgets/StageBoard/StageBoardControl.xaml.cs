/*
 * Shows quote cards in Telerik task board columns, with one column per deal stage. The constructor
 * subscribes to stage-list and quote-stage events on the UI thread, then asks for the stage list.
 * AddDealStageColumns rebuilds the columns in Sort order, restores each column's saved expanded
 * state by stage id, and hands the stages to the drag-and-drop behavior. Expand and collapse
 * clicks recompute the view model's AllCollapsed flag and save column states, except while a
 * rebuild has set the suppress flag. Stage-change events move an existing card to another column,
 * and closure-date edits save from a popup date picker on a background task.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SytaBex.Models;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;
using ComboBox = System.Windows.Controls.ComboBox;
using DataTemplate = System.Windows.DataTemplate;
using UserControl = System.Windows.Controls.UserControl;
using Brushes = System.Windows.Media.Brushes;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = Telerik.Windows.Controls.RadWindow;

namespace Quoter.DashBoard.Widgets.StageBoard
{
    public partial class StageBoardControl : UserControl
    {
        /// <summary>
        /// Load returns saved entries keyed by stage id; Save takes the list built from the current
        /// columns.
        /// </summary>
        private readonly StageBoardStagePreferencesManager _stagePreferences = new StageBoardStagePreferencesManager();
        /// <summary>
        /// Case-insensitive map from stage name to stage, rebuilt on every stage list. Saving uses
        /// it to turn a column's GroupName back into a stage.
        /// </summary>
        private Dictionary<string, Stage> _stageByName = new Dictionary<string, Stage>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// While true, SaveStageColumnStates writes nothing; only the column rebuild in
        /// AddDealStageColumns sets it.
        /// </summary>
        private bool _suppressStagePreferenceSave;

        public StageBoardControl()
        {
            InitializeComponent();
            Global.EventAggregator.GetEvent<Events.DealStageAdded>().Subscribe(AddDealStageColumns, Prism.Events.ThreadOption.UIThread); // If I use BackgroundThread then CQDX get NoAccessException in QuoteSessionWrapper on DealStagesGetAll
            Global.EventAggregator.GetEvent<Events.QuoteStageChanged>().Subscribe(QuoteStageChanged, Prism.Events.ThreadOption.UIThread);
            // Published after both subscriptions, so a DealStageAdded sent in reply already has a
            // handler.
            Global.EventAggregator.GetEvent<Events.StageBoardReadyForColumns>().Publish();
        }

        private void QuoteStageChanged(Events.QuoteStageChanged obj)
        {
            // Find the quote card across all columns
            foreach (TaskBoardColumn col in taskBoard.Columns)
            {
                // Cards are matched by quote number, and only the first match in the first column
                // that has one is used.
                var card = col.Items.Cast<StageBoardQuoteViewModel>().FirstOrDefault(q => q.QuoteNumber == obj.QuoteNumber);
                if (card != null)
                {
                    // This comparison is case-sensitive, unlike the lookups in _stageByName.
                    if(col.GroupName.ToString() != obj.QuoteStage.Stage.Name) // move the card if not in the right column
                    {
                       var targetCol = taskBoard.Columns.FirstOrDefault(c => c.GroupName.ToString() == obj.QuoteStage.Stage.Name);
                       if (targetCol != null)
                       {
                           // If no column has the new stage's name, the card stays where it is,
                           // but its Stage is still updated below.
                           col.Items.Remove(card);                          
                           targetCol.Items.Add(card);
                       }

                       // Stage is only reassigned when the card is in a different column; a card
                       // already in the right column keeps its Stage object.
                       card.Stage = obj.QuoteStage;
                    }                    
                    break;
                }
            }
       }

        private void AddDealStageColumns(Stage[] stages)
        {
            // OrderBy is stable, so stages with equal Sort keep their incoming order.
            List<Stage> orderedStages = stages.OrderBy(s => s.Sort).ToList();
            Dictionary<int, StageBoardStagePreferenceEntry> savedPreferences = _stagePreferences.Load();

            // Blank names are skipped. If two names differ only by case, such as "Won" and "won",
            // the earlier stage in Sort order is kept.
            _stageByName = orderedStages
                .Where(s => !string.IsNullOrWhiteSpace(s.Name))
                .GroupBy(s => s.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

            // Add a column for each stage
            int index = 0;
            _suppressStagePreferenceSave = true;
            try
            {
                // Clearing first means a repeated stage list rebuilds the board rather than
                // appending duplicate columns.
                taskBoard.Columns.Clear();
                foreach (Stage stage in orderedStages)
                {
                    TaskBoardColumn column = new TaskBoardColumn
                    {
                        GroupName = stage.Name,
                        Header = stage.Name,
                    };

                    // A stage with no saved entry keeps the column's default IsExpanded.
                    if (savedPreferences.TryGetValue(stage.idStage, out StageBoardStagePreferenceEntry savedEntry))
                        column.IsExpanded = savedEntry.IsExpanded;

                    // The columns were just cleared, so inserting at the running index appends
                    // them in Sort order.
                    taskBoard.Columns.Insert(index, column);
                    index++;
                }
            }
            finally
            {
                // Reset in finally so that a failed rebuild does not block later saves.
                _suppressStagePreferenceSave = false;
            }

             // Brings AllCollapsed in line with the restored expanded states.
             UpdateAllCollapsed();

            // Tell drag and drop handler about the stages
            dragDropBehavior.Stages = orderedStages;
        }

        private void OnCardTag_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggle card tags
            StageBoardViewModel vm = (StageBoardViewModel)this.DataContext;
            // Flips one view model flag that switches the tag labels on every card.
            vm.TagLabelVisibility = (vm.TagLabelVisibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Ensures the task board card height reverts to the default height after item is loaded
        /// </summary>
        private void RadTaskBoardItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Revert to the default card height
            var card = sender as RadTaskBoardItem;
            // Removes the local Height value so the default card height applies again.
            card.ClearValue(HeightProperty);
        }

        /// <summary>
        /// Collapses every column if any is expanded, otherwise expands them all. With no columns,
        /// AllCollapsed is set to false.
        /// </summary>
        private void OnCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            StageBoardViewModel vm = (StageBoardViewModel)this.DataContext;

            // Collapse all columns
            if (taskBoard.Columns.Any(c => c.IsExpanded))
            {
                vm.AllCollapsed = true;
                foreach (TaskBoardColumn column in taskBoard.Columns)
                    column.IsExpanded = false; // Collapse all columns
            }
            else
            {
                vm.AllCollapsed = false;
                foreach (TaskBoardColumn column in taskBoard.Columns)
                    column.IsExpanded = true; // Expand all columns
            }             

            // The new states are saved at once, so they are restored on the next rebuild.
            SaveStageColumnStates();
        }

        private void OnSingleColumnExpandCollapse_Click(object sender, RoutedEventArgs e)
        {
            UpdateAllCollapsed();

            SaveStageColumnStates();
        }

        private void UpdateAllCollapsed()
        {           
            StageBoardViewModel vm = (StageBoardViewModel)this.DataContext;
            if (vm == null)
                return;
            // Example: three collapsed columns give true, one expanded gives false, and zero
            // columns give false, so an empty board is never reported as collapsed.
            vm.AllCollapsed =taskBoard.Columns.Any() && taskBoard.Columns.All(c => !c.IsExpanded);
        }

        private void SaveStageColumnStates()
        {
            if (_suppressStagePreferenceSave)
                return;

            // Columns whose name is blank or not in _stageByName give null and are dropped, so
            // only known stages are saved.
            List<StageBoardStagePreferenceEntry> preferenceEntries = taskBoard.Columns
                .Select(CreateStagePreferenceEntry)
                .Where(entry => entry != null)
                .ToList();

            _stagePreferences.Save(preferenceEntries);
        }

        private StageBoardStagePreferenceEntry CreateStagePreferenceEntry(TaskBoardColumn column)
        {
            // GroupName is an object, so it is turned back into the stage name given when the
            // column was built.
            string stageName = column.GroupName?.ToString();
            if (string.IsNullOrWhiteSpace(stageName))
                return null;

            if (!_stageByName.TryGetValue(stageName, out Stage stage))
                return null;

            // Entries carry the stage id that AddDealStageColumns looks up on load, plus the name,
            // sort order and local modification time.
            return new StageBoardStagePreferenceEntry
            {
                StageId = stage.idStage,
                StageName = stage.Name,
                SortOrder = stage.Sort,
                IsExpanded = column.IsExpanded,
                Modified = DateTime.Now
            };
        }

        /// <summary>
        /// The binding has already stored and sent the new closure percentage; the filter runs again so a closure
        /// percent filter takes the card out or keeps it. A change from no rating is the card being filled, not an
        /// edit, and is skipped.
        /// </summary>
        private void OnRating_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (e.OldValue != null)
                (DataContext as StageBoardViewModel)?.Filter.Refresh();
        }

        private void EditClosureDate_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the clicked element's DataContext is a quote card view model.
            var quote = (sender as FrameworkElement).DataContext as StageBoardQuoteViewModel;
            if (quote != null)
            {
                // Each click builds a new picker and popup, placed at the mouse pointer.
                RadDatePicker datePicker = new RadDatePicker();
                Popup datePickerPopup = new Popup
                {
                    Child = datePicker,
                    PlacementTarget = this,
                    Placement = PlacementMode.MousePoint
                };

                // Opens on the quote's current closure date.
                datePicker.SelectedDate = quote.ExpectedClosure;
                datePicker.SelectionChanged += (s, args) =>
                {
                    try
                    {
                        // The view model is updated on the UI thread first, and the server call
                        // then runs on a thread-pool task.
                        quote.ExpectedClosure = datePicker.SelectedDate;
                        _ = Task.Run(async () =>
                        {
                            try
                            {
                                // A cleared date is sent as today's date.
                                await Global.Session.SetQuoteClosureDate(quote.Quote.idQuote, quote.ExpectedClosure ?? DateTime.Today);
                            }
                            catch (SytaBex.ClientAPI.Exceptions.NoAccessException)
                            {
                                // Failures are shown as notifications rather than thrown, because
                                // nothing awaits this task.
                                Global.Session.AddNotification(new NotificationMessage("Error", "You do not have permission to set the closure date quote number " + quote.QuoteNumber, 5));

                            }
                            catch (Exception ex)
                            {
                                Global.Session.AddNotification(new NotificationMessage("Error", "Failed to set closure date: " + ex.Message, 5));

                            }
                            finally
                            {
                                // Schedule closure back on the UI thread
                                await Application.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    // The locals are nulled below, so a later run of this block,
                                    // such as one from another selection change, returns here.
                                    if (datePickerPopup == null || datePicker == null)
                                        return;

                                    // Always close UI resources
                                    datePickerPopup.IsOpen = false;
                                    datePickerPopup.ReleaseMouseCapture();
                                    datePicker.IsDropDownOpen = false;
                                    datePicker.ReleaseMouseCapture();

                                    // Optionally detach children
                                    datePickerPopup.Child = null;

                                    // Nulling the captured variables drops the closure's
                                    // references to the popup and picker.
                                    datePickerPopup = null;
                                    datePicker = null;
                                });
                            }
                        });
                    }
                    catch (Exception)
                    {
                    }
                };

                // Open the drop-down programmatically
                datePickerPopup.IsOpen = true;
                // Opening both the popup and the picker's drop-down shows the calendar without a
                // further click.
                datePicker.IsDropDownOpen = true;
            }
        }
    }
}
