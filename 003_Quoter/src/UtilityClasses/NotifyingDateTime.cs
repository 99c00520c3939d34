/*
 * Exposes the current local time as a bindable Now property that a DispatcherTimer refreshes about
 * once a second. PropertyChanged for Now is raised on every tick, even when nothing else has
 * changed.
 */
using System.ComponentModel;
using System.Windows.Threading;

namespace Quoter.UtilityClasses;

public class NotifyingDateTime : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    private DateTime _now;

    public NotifyingDateTime()
    {
        _now = DateTime.Now;
        // The timer ticks on the dispatcher of the thread that constructs this object, and nothing
        // here stops it.
        DispatcherTimer timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromMilliseconds(1000);
        timer.Tick += timer_Tick;
        timer.Start();
    }

    public DateTime Now
    {
        get { return _now; }
        private set
        {
            _now = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Now"));
        }
    }

    private void timer_Tick(object sender, EventArgs e)
    {
        Now = DateTime.Now;
    }
}
