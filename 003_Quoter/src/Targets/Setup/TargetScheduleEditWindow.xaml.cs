/*
 * Window that hosts both schedule editors and makes one of them visible, according to EditMode,
 * once it has loaded. It subscribes to the existing-schedule editor's finish and cancel events
 * during construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Quoter.Targets;
using Quoter.Targets.Setup;
using Quoter.Targets.Setup.RecurrenceControls;

namespace Quoter.Targets.Setup
{
    /// <summary>
    /// Interaction logic for TargetScheduleEditWindow.xaml
    /// </summary>
    public partial class TargetScheduleEditWindow : Window
    {
        public TargetSetupViewModel.ScheduleEditMode EditMode { get; set; }

        public TargetScheduleEditWindow()
        {
            InitializeComponent();

            // EditMode is read once the window has loaded, after an object initializer or the caller
            // has had the chance to assign it.
            this.Loaded += (sender, e) =>
            {
                // Only one editor is made visible here; the other keeps the visibility set in the
                // XAML.
                if (this.EditMode == TargetSetupViewModel.ScheduleEditMode.Existing)
                {
                    this.currentschedule_editor.Visibility = Visibility.Visible;
                }
                else
                {
                    this.newschedule_configurator.Visibility = Visibility.Visible;
                }
            };

            // Must run after InitializeComponent, which creates currentschedule_editor.
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            this.currentschedule_editor.RecurrenceEditFinished += Currentschedule_editor_RecurrenceEditFinished;

            this.currentschedule_editor.RecurrenceEditCanceled += Currentschedule_editor_RecurrenceEditCanceled;
        }

        void Unsubscribe()
        {
            // Removes exactly the handlers that SubscribeToEvents adds.
            this.currentschedule_editor.RecurrenceEditFinished -= Currentschedule_editor_RecurrenceEditFinished;

            this.currentschedule_editor.RecurrenceEditCanceled -= Currentschedule_editor_RecurrenceEditCanceled;
        }

        private void Currentschedule_editor_RecurrenceEditFinished(object sender, EventArgs e)
        {

        }

        private void Currentschedule_editor_RecurrenceEditCanceled(object sender, EventArgs e)
        {

        }
    }
}
