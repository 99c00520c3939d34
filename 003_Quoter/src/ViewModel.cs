using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Quoter
{
    /// <summary>
    /// Simple ViewModel base class for windows and controls using MVVM frameworks without
    /// a ViewModel base class (Xaml and WPF Binding only requires an INotifyPropertyChanged
    /// interface for binding to work.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Call this method with the current name - this is called by the property set methods.
        /// </summary>
        public virtual void RaisePropertyChanged([CallerMemberName] string name = null)
        {
            // While suspended, no PropertyChanged event is raised at all; calls made during
            // suspension are dropped, not queued, so ResumeNotifications does not replay them.
            if (__suspendNotifications)
                return;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));                
        }

        /// <summary>
        /// Sets a field value and notifies property changed (case sensitive)
        /// </summary>
        internal void SetValue<T>(ref T member, T newValue, [CallerMemberName] string name = null)
        {
            // The field is assigned and the event raised even when the new value equals the old
            // one, so bound targets refresh on every set.
            member = newValue;
            RaisePropertyChanged(name);
        }

        /// <summary>
        /// Sets a field value and notifies property changed - works with any value object
        /// implements IEquatable&lt;T&gt;.
        /// </summary>
        internal void SetValueIfChanged<T>(ref T member, T newValue, [CallerMemberName] string name = null)
        {            
            // Uses object.Equals, so reference types without an Equals override compare by
            // reference, and two nulls count as equal (no event).
            if (!Equals(member, newValue))
            {
                member = newValue;
                // This check is redundant with the one in RaisePropertyChanged; the field is still
                // updated while notifications are suspended.
                if (!__suspendNotifications)
                {
                    RaisePropertyChanged(name);
                }                
            }
        }

        /// <summary>
        /// Sets a property value via delegate and notifies property changed - but only if property changed
        /// </summary>
        /// <param name="member">Original value being set</param>
        /// <param name="newValue">New value</param>
        /// <param name="setterFunction">Setter Function to be called to set property value</param>
        internal void SetValueIfChanged<T>(T member, T newValue, Action<T> setterFunction, [CallerMemberName] string name = null)
        {            
            if (!Equals(member, newValue))
            {
                // The setter runs only when the value differs; the caller supplies the current
                // value, so a stale member argument can skip a real change.
                setterFunction.Invoke(newValue);

                if (!__suspendNotifications)
                    RaisePropertyChanged(name);
            }
        }

        /// <summary>
        /// Raises property changed.
        /// </summary>
        internal void OnPropertyChanged([CallerMemberName] string name = null)
        {
            if (__suspendNotifications)
                return;

            RaisePropertyChanged(name);
        }


        /// <summary>
        /// A single flag with no nesting count: one ResumeNotifications call re-enables events even
        /// if SuspendNotifications was called several times.
        /// </summary>
        private bool __suspendNotifications = false;

        /// <summary>
        /// Disables notifications
        /// </summary>
        public void SuspendNotifications()
        {
            __suspendNotifications = true;
        }

        /// <summary>
        /// Resumes notifications
        /// </summary>
        public void ResumeNotifications()
        {
            __suspendNotifications = false;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
