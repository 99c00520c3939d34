/*
 * Lets the user pick one of five preset recurrence schedules, give it a name, start date and
 * basis, and hand it to the host through DoneEditing. LoadRecurrenceItems builds the presets from
 * pattern strings, binds them to the list and preselects Monthly. RadioButton_Checked leaves only
 * the checked item Selected, and Add_Click validates the inputs and then reads that item. A
 * preset's pattern can be edited in the embedded recEditControl, which trades visibility with the
 * main Done/Cancel row until the edit finishes or is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Quoter.Extensions;
using System.Windows.Input;
using Quoter.Targets.Setup.RecurrenceControls;
using Quoter.Targets;
using Telerik.Windows.Controls;

namespace Quoter.Targets.Setup
{
    public partial class RecurrenceConfigurator : UserControl
    {
        /// <summary>
        /// Raised by Add_Click, with the chosen TargetRecurrenceSchedule as sender and null event
        /// args.
        /// </summary>
        internal event EventHandler DoneEditing;
        /// <summary>
        /// Raised by Cancel_Click, with this control as sender and null event args.
        /// </summary>
        internal event EventHandler CancelEditing;

        /// <summary>
        /// Preset pattern strings. The TargetRecurrenceSchedule constructor parses each one to get
        /// its type, summary, start date and tooltip.
        /// </summary>
        static String WEEKLY_STRING = "W2012112920301129000001NNNNNYN001";
        static String MONTHLY_STRING = "M201211292030112900001100EB000001";
        static String QUARTERLY_STRING = "M201211292030112900001100EB000003";
        static String SEMIANNUAL_STRING = "M201211292030112900001100EB000006";
        static String ANNUAL_STRING = "Y20121129ZZZZZZZZ0010120000EAK000";

        public RecurrenceConfigurator()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it assigns to the named
            // itemsRecurrenceSelection and startdate elements that InitializeComponent creates.
            LoadRecurrenceItems();


            // Both handlers hide the editor panel and show the main Done/Cancel row again, which
            // undoes EditConfig_MouseLeftButtonDown.
            this.recEditControl.RecurrenceEditCanceled += new EventHandler(recEditControl_RecurrenceEditCanceled);
            this.recEditControl.RecurrenceEditFinished += new EventHandler(recEditControl_RecurrenceEditFinished);
        }

        void LoadRecurrenceItems()
        {
            TargetRecurrenceSchedule trsWeekly = new TargetRecurrenceSchedule(WEEKLY_STRING);
            TargetRecurrenceSchedule trsMonthly = new TargetRecurrenceSchedule(MONTHLY_STRING);
            TargetRecurrenceSchedule trsQuarterly = new TargetRecurrenceSchedule(QUARTERLY_STRING);
            TargetRecurrenceSchedule trsSemi = new TargetRecurrenceSchedule(SEMIANNUAL_STRING);
            TargetRecurrenceSchedule trsAnnual = new TargetRecurrenceSchedule(ANNUAL_STRING);
            // Monthly starts selected, so Add_Click finds a selection even if the user never
            // touches a radio button.
            trsMonthly.Selected = true;

            List<TargetRecurrenceSchedule> arrItems = new List<TargetRecurrenceSchedule>();
            arrItems.Add(trsWeekly);
            arrItems.Add(trsMonthly);
            arrItems.Add(trsQuarterly);
            arrItems.Add(trsSemi);
            arrItems.Add(trsAnnual);
            // The source is a plain List<T>. RadioButton_Checked and Add_Click cast ItemsSource
            // back to this exact type with "as", so a different collection type would make those
            // casts yield null.
            this.itemsRecurrenceSelection.ItemsSource = arrItems;

            // The default start date is the current moment, including the time of day.
            this.startdate.SelectedDate = DateTime.Now;
        }

        private void Cancel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only hides this control; unlike Cancel_Click, it raises no event.
            Visibility = Visibility.Collapsed;
        }

        private void Done_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            TargetRecurrenceSchedule obj = sender.GetDataContextObject<TargetRecurrenceSchedule>();
            if (obj != null)
            {
                //because I need to see a checked state with scrolling,
                //I set the entire recurrance item's Checked
                //because checking the radio button alone isn't enough!
                obj.Selected = true;

                // Clearing Selected on every other item keeps the model in step with the radio
                // group, so Add_Click's SingleOrDefault sees at most one selected item.
                List<TargetRecurrenceSchedule> theItems = this.itemsRecurrenceSelection.ItemsSource as List<TargetRecurrenceSchedule>;
                foreach (TargetRecurrenceSchedule otr in theItems)
                {
                    if (otr != obj)
                        otr.Selected = false;
                }
            }
        }

        private void EditConfig_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The data object behind the clicked element becomes the edit control's DataContext,
            // and nothing happens when there is none.
            object o = sender.GetDataContextObject<Object>();
            if (o != null)
            {
                this.recEditControl.DataContext = o;
                stackEdit.Visibility = Visibility.Visible;
                // Hidden, unlike Collapsed, keeps the button row's space reserved in the layout
                // while the editor is open.
                mainDoneCancelStack.Visibility = Visibility.Hidden;
            }
        }

        void recEditControl_RecurrenceEditFinished(Object sender, EventArgs e)
        {
            this.stackEdit.Visibility = Visibility.Collapsed;
            this.mainDoneCancelStack.Visibility = Visibility.Visible;
        }

        void recEditControl_RecurrenceEditCanceled(object sender, EventArgs e)
        {
            this.stackEdit.Visibility = Visibility.Collapsed;
            this.mainDoneCancelStack.Visibility = Visibility.Visible;
        }


        #region Add Or Save New...
        /// <summary>
        /// A name is required and is stored trimmed. A start date is also required; without one
        /// the user is prompted and nothing is added.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(this.textName.Text))
            {
                MessageBox.Show("Please provide a name for this Target Schedule", "No Name Provided");
                return;
            }

            if (this.startdate.SelectedDate == null)
            {
                MessageBox.Show("Please provide a start date for this Target Schedule", "No Start Date Provided");
                return;
            }

            // SingleOrDefault returns null when no item is selected, and then the click does
            // nothing. If more than one item were selected, it would throw
            // InvalidOperationException.
            var theSelected = (this.itemsRecurrenceSelection.ItemsSource as List<TargetRecurrenceSchedule>).SingleOrDefault(o => o.Selected == true);
            if (theSelected != null)
            {
                theSelected.Name = this.textName.Text.Trim();
                theSelected.StartDate = (DateTime)this.startdate.SelectedDate;
                // SelectedIndex is cast straight to TargetBasedOn, so the combo's item order must
                // match the enum's numeric values.
                theSelected.TargetBasedOn = (SytaBex.Models.Targets.TargetBasedOn)this.comboBasedOn.SelectedIndex;

                // The host receives this same preset instance as sender, now carrying the name,
                // start date and basis.
                if (DoneEditing != null)
                    DoneEditing(theSelected, null);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CancelEditing != null)
                CancelEditing(this, null);
        }
        #endregion
    }//EOC
}//EON
