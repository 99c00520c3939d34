/*
 * Holds a name paired with a column as a bindable item. Each setter stores the new value and
 * raises PropertyChanged only when the value differs from the current one.
 */
using Quoter.AdvancedCalculation.Configurators;
using System.ComponentModel;

namespace Quoter.AdvancedCalculation.Configurators
{
    public class ColumnMapItem : INotifyPropertyChanged
    {
        private string m_Name;
        private string m_Column;

        /// <summary>
        /// The constructor assigns through the properties, so OnPropertyChanged runs here too. No
        /// handler can be attached yet, so the null-conditional invoke raises nothing.
        /// </summary>
        public ColumnMapItem(string name, string col)
        {
            Name = name;
            Column = col;
        }

        public string Name
        {
            get => m_Name;
            set
            {
                // String inequality compares text, so assigning an equal string raises no
                // notification.
                if (m_Name != value)
                {
                    m_Name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string Column
        {
            get => m_Column;
            set
            {
                if (m_Column != value)
                {
                    m_Column = value;
                    OnPropertyChanged(nameof(Column));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
