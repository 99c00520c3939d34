/*
 * Provides property change notification through a protected OnPropertyChanged helper. The handler
 * is copied to a local first, so an unsubscribe between the null check and the call cannot cause a
 * NullReferenceException.
 */
using Microsoft.Win32.SafeHandles;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;

namespace Quoter.Tutor
{
  public class TutorStep : System.ComponentModel.INotifyPropertyChanged
  {
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string name)
    {
      System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
      }
    }
  }
}
