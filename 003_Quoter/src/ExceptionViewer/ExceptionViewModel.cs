using System;
using System.Windows;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;

namespace Quoter.ExceptionViewer
{
    public class ExceptionViewModel : ViewModelBase
    {
        public ObservableCollection<Exception> Exceptions
        {
            get { return m_Exceptions; }
            set
            {
                if (m_Exceptions != value)
                {
                    m_Exceptions = value;
                    // Bindings switch to the new collection. Pending dispatched adds go to
                    // whichever collection is current when they run.
                    OnPropertyChanged("Exceptions");
                }
            }
        }
        private ObservableCollection<Exception> m_Exceptions;

        public ExceptionViewModel()
        {
            // The collection is created before registering with the manager, so a dispatched add
            // never meets a null list.
            m_Exceptions = new ObservableCollection<Exception>();

            // set this view model in the static exception view manager
            ExceptionViewManager.SetViewModel(this);
        }

        /// <summary>
        /// Add an exception to the collection. The collection will then be shown
        /// in the ExceptionView Console window. 
        /// </summary>
        /// <param name="ex"></param>
        public void AddException(Exception ex)
        {
            // Adds are marshalled to the UI thread because the collection feeds WPF bindings.
            // BeginInvoke returns before the add runs. With no Application or Dispatcher, the
            // exception is dropped.
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                Exceptions.Add(ex);
            }));
        }

        /// <summary>
        /// Clears the collection of exceptions.
        /// </summary>
        public void ClearExceptions()
        {
            // should dispatch this because it is a WPF binding changed
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                Exceptions.Clear();
            }));
        }
    }
}
