using System.Windows;
using System.Windows.Threading;

namespace Quoter
{
    /// <summary>
    /// One message shown in the main window's NotificationGrid (Global.Session.AddNotification).
    /// Header says what is happening, Detail how it went; RemoveAfter takes it away again.
    /// </summary>
    public class NotificationMessage : ViewModel
    {
        private string m_Header;
        private string m_Detail;
        private DispatcherTimer m_RemoveTimer;

        public NotificationMessage()
        {
        }

        public NotificationMessage(string header) : this(header, null)
        {
        }

        public NotificationMessage(string header, string detail)
        {
            m_Header = header;
            m_Detail = detail;
        }

        /// <summary>
        /// A message that removes itself displayForSec seconds after it is shown.
        /// </summary>
        public NotificationMessage(string header, string detail, int displayForSec) : this(header, detail)
        {
            RemoveAfter(displayForSec);
        }

        public string Header
        {
            get { return m_Header; }
            set
            {
                if (m_Header != value)
                {
                    m_Header = value;
                    RaisePropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// What the message is about (e.g. the quote being saved), for the code that completes it.
        /// </summary>
        public object ExtraData { get; set; }

        private Quoter.Integration.ResyncProgress m_ResyncProgress;
        /// <summary>
        /// The tables of a resync and how far each has got, shown under the message.
        /// </summary>
        public Quoter.Integration.ResyncProgress ResyncProgress
        {
            get { return m_ResyncProgress; }
            set
            {
                if (m_ResyncProgress != value)
                {
                    m_ResyncProgress = value;
                    RaisePropertyChanged("ResyncProgress");
                }
            }
        }

        public string Detail
        {
            get { return m_Detail; }
            set
            {
                if (m_Detail != value)
                {
                    m_Detail = value;
                    RaisePropertyChanged("Detail");
                }
            }
        }

        /// <summary>
        /// Takes the message off the notification grid now.
        /// </summary>
        public void Remove()
        {
            Global.Session.RemoveNotification(this);
        }

        /// <summary>
        /// Removes the message from the notification grid after the given number of seconds.
        /// A later call restarts the count.
        /// </summary>
        public NotificationMessage RemoveAfter(int seconds)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            dispatcher.BeginInvoke(new Action(() =>
            {
                m_RemoveTimer?.Stop();
                m_RemoveTimer = new DispatcherTimer(DispatcherPriority.Background, dispatcher) { Interval = TimeSpan.FromSeconds(seconds) };
                m_RemoveTimer.Tick += (s, e) =>
                {
                    m_RemoveTimer.Stop();
                    Global.Session.RemoveNotification(this);
                };
                m_RemoveTimer.Start();
            }));
            return this;
        }
    }
}
