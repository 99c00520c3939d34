/*
 * Holds an escalation value, a show-on-quote flag and a list of allowed escalation values. Setting
 * any of the three properties raises PropertyChanged with that property's name, even when the new
 * value equals the old one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Quoter
{
    public class qtEscalation : System.ComponentModel.INotifyPropertyChanged
    {
        private double m_EscalationValue;
        private bool m_ShowOnQuote;
        private ObservableCollection<Double> m_ValidEscalations;

        public qtEscalation()
        {
            // Goes through the property setter so the list starts empty rather than null, and the
            // first notification fires before any handler can be attached.
            this.ValidEscalations = new ObservableCollection<Double>();
        }

        public double EscalationValue
        {
            get { return m_EscalationValue; }
            set { 
                m_EscalationValue = value;
                this.OnPropertyChanged("EscalationValue");
            }
        }

        public bool ShowOnQuote
        {
            get { return m_ShowOnQuote; }
            set { 
                m_ShowOnQuote = value;
                this.OnPropertyChanged("ShowOnQuote");
            }
        }

        public ObservableCollection<Double> ValidEscalations
        {
            get { return m_ValidEscalations; }
            set { 
                m_ValidEscalations = value;
                this.OnPropertyChanged("ValidEscalations");
            }
        }


        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
           // Copying the event to a local means a handler removed between the null check and the
           // call cannot leave a null delegate to invoke.
           PropertyChangedEventHandler? handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
