/*
 * Holds the editable fields of an online package and tracks unsaved changes. Each property setter
 * stores its value and calls OnPropertyChanged, which notifies bound listeners and then sets
 * IsDirty. The flag is raised on every assignment, even when the new value equals the old one. A
 * caller that fills a fresh item and wants it clean must set IsDirty to false after the other
 * properties.
 */
using System;

namespace Quoter.OnlinePackageEditor
{
    internal class OnlinePackageItem : System.ComponentModel.INotifyPropertyChanged
    {
        internal OnlinePackageItem()
            : base()
        { }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name first and only then marks the item dirty, so
        /// listeners to that first event still see the old IsDirty value. Copying the delegate to a
        /// local means a handler removed on another thread cannot make the null check stale.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
            // Skipping the flag's own name stops the recursion, because setting IsDirty calls back
            // here and would otherwise set it again without end. It also lets IsDirty = false
            // stick.
            if (name != "IsDirty")
            {
                IsDirty = true;
            }
        }


        private DateTime m_ValidFrom;
        public DateTime ValidFrom
        {
            get
            {
                return m_ValidFrom;
            }
            set
            {
                m_ValidFrom = value;
                OnPropertyChanged("ValidFrom");
            }
        }


        private DateTime m_Expires;
        public DateTime Expires
        {
            get
            {
                return m_Expires;
            }
            set
            {
                m_Expires = value;
                OnPropertyChanged("Expires");
            }
        }


        private string m_Name;
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }




        private string m_Description;
        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
                OnPropertyChanged("Description");
            }
        }


        private string m_Creator;
        public string Creator
        {
            get
            {
                return m_Creator;
            }
            set
            {
                m_Creator = value;
                OnPropertyChanged("Creator");
            }
        }


        private Int32 m_idPackage;
        public Int32 idPackage
        {
            get
            {
                return m_idPackage;
            }
            set
            {
                m_idPackage = value;
                OnPropertyChanged("idPackage");
            }
        }



        private Int32 m_PackageDataSize;
        public Int32 PackageDataSize
        {
            get
            {
                return m_PackageDataSize;
            }
            set
            {
                m_PackageDataSize = value;
                OnPropertyChanged("PackageDataSize");
            }
        }



        private bool m_IsDirty;
        public bool IsDirty
        {
            get
            {
                return m_IsDirty;
            }
            set
            {
                m_IsDirty = value;
                // Raises the event on every set, even when the flag already held this value.
                OnPropertyChanged("IsDirty");
            }
        }
    }
}
