/*
 * Shows a progress dialog for a package save only if the save is still running after a short
 * delay. Start arms a one-shot timer, and when it fires, OnTimeElapsed builds the dialog on the UI
 * thread and binds it to this view model, so later changes to the progress and status properties
 * update the open window. End, also reached through Dispose, stops the timer and closes any open
 * dialog, so calling End before the delay passes means no window appears.
 */
using Telerik.Windows.Controls;
using System.Timers;
using Global = Quoter.Global;
using System.Windows;
using System;
using System.Windows.Interop;

namespace Quoter
{
    public class PackageSaveViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Start turns these 2 seconds into a 2000 ms timer interval.
        /// </summary>
        private const int ShowDelaySeconds = 2;

        int m_ProgressBarMax;
        public int ProgressBarMax
        {
            get => m_ProgressBarMax;
            set
            {
                // Change notification is raised only when the value actually differs; the other
                // two properties follow the same rule.
                if (m_ProgressBarMax != value)
                {
                    m_ProgressBarMax = value;
                    OnPropertyChanged(nameof(ProgressBarMax));
                }
            }
        }

        int m_ProgressBarPosition;
        public int ProgressBarPosition
        {
            get => m_ProgressBarPosition;
            set
            {
                if (m_ProgressBarPosition != value)
                {
                    m_ProgressBarPosition = value;
                    OnPropertyChanged(nameof(ProgressBarPosition));
                }
            }
        }

        string m_Status;
        public string Status
        {
            get => m_Status;
            set
            {
                if (m_Status != value)
                {
                    m_Status = value;
                    OnPropertyChanged(nameof(Status));
                }
            }
        }

        PackageSaveDialog m_dialog;
        System.Timers.Timer m_timer;

        public PackageSaveViewModel(bool showDialog)
        {
            // With showDialog false no timer is created, so no dialog appears and End finds
            // nothing to stop.
            if (showDialog)
            {
                Start();
            }
        }

        internal void Start()
        {
            m_timer = new System.Timers.Timer(TimeSpan.FromSeconds(ShowDelaySeconds).TotalMilliseconds);
            // AutoReset false makes Elapsed fire once instead of every interval.
            m_timer.AutoReset = false;
            m_timer.Elapsed += OnTimeElapsed;
            m_timer.Start();
        }

        internal void End()
        {
            if (m_timer != null)
            {
                m_timer.Elapsed -= OnTimeElapsed;
                m_timer.Stop();
            }

            if (m_dialog != null)
            {
                // Close runs on the dialog's own dispatcher; any exception from it is swallowed,
                // and the reference is cleared either way.
                m_dialog.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        m_dialog.Close();
                    }
                    catch (Exception)
                    {
                        // ignore
                    }                    
                });
                m_dialog = null;
            }
        }

        private void OnTimeElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed is raised off the UI thread, so the window is created through the
            // application's dispatcher, owned by the main window's parent Window and kept topmost.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                m_dialog = new PackageSaveDialog()
                {
                    Owner = Global.TheMainWindow.ParentOfType<Window>()
                };
                m_dialog.ViewModel = this;
                m_dialog.Topmost = true;
                m_dialog.Show();
            });
        }

        void IDisposable.Dispose()
        {
            End();
        }
    }
}
