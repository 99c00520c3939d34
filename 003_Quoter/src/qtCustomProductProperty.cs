/*
 * Holds one named property attached to a product: a display name, a value of any type, a fixed
 * flag, a sort position, a category and help text. Each setter goes through OnPropertyChanged,
 * which raises PropertyChanged and, once Parent is assigned, marks the owning product dirty, so
 * editing a property counts as editing its product. Each instance carries its own GUID TransferId,
 * which ApplySavedTransferIds uses to pick up an integer id from a saved map.
 * qtCustomProductProperties is an observable collection of these records.
 */
using Quoter.Extensions;
using Quoter.Integration.ServerSync;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;


namespace Quoter
{

    [XmlType("CustomProductProperty")]
    [DataContract]

    //=============================================================================
    public class qtCustomProductProperty : NotifyingSyncedRecord<qtCustomProductProperty>, ITransferIDRecord 
    {
        internal qtProduct Parent;
        private string m_Name;
        private string m_FriendlyName;
        private Object m_Value;
        private bool m_IsFixed;
        private int m_Sort;
        private string m_Category;
        private string m_HelpText;
        
        public string TransferId { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Looks TransferId up in the map and copies any match into idQuoteCustom. When the key is
        /// absent, idQuoteCustom keeps its current value.
        /// </summary>
        public void ApplySavedTransferIds(Dictionary<string, int> savedTransferIds)
        {
            if (savedTransferIds.TryGetValue(TransferId, out var savedTransferId))
            {
                idQuoteCustom = savedTransferId;
            }
        }

        public int idQuoteCustom { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        //---------------------------------------------------------------------------		
        public qtCustomProductProperty() : base("product_properties")
        {
        }

        //---------------------------------------------------------------------------		
        public qtCustomProductProperty(qtCustomProductProperty source)
            : this()
        {
            // The copy goes through the setters, so PropertyChanged fires, but Parent is still
            // null here and nothing is marked dirty. The new instance also gets a fresh TransferId
            // from the initializer instead of the source's. Only Name, FriendlyName, Value,
            // IsFixed and Sort are copied.
            this.Name = source.Name;
            this.FriendlyName = source.FriendlyName;
            this.Value = source.Value;
            this.IsFixed = source.IsFixed;
            this.Sort = source.Sort;
        }

        //---------------------------------------------------------------------------		
        public qtCustomProductProperty(string sName, string sFriendly, Object oVal) :this()
        {
            Name = sName;
            FriendlyName = sFriendly;
            Value = oVal;
        }

        /// <summary>
        /// Reads and writes the ID held by the base record.
        /// </summary>
        [DataMember]
        public int idProductProperty
        {
            get
            {
                return this.ID;
            }
            set
            {
                this.ID = value;
            }
        }

        /// <summary>
        /// Derived from Parent on every read. Values assigned to it, such as during
        /// deserialization, are discarded.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public int fidProduct
        {
            get
            {
                return Parent.idProduct;
            }
            set { }
        }

        [DataMember]
        public string Name
        {
            get { return m_Name; }
            set { 
                    m_Name = value;
                OnPropertyChanged();
            }
        }

        [DataMember]
        public string FriendlyName
        {
            get { return m_FriendlyName; }
            set { 
                    m_FriendlyName = value;
                OnPropertyChanged();
            }
        }

        [DataMember]
        public Object Value
        {
            get { return m_Value; }
            set
            {
                // String values pass through RemoveInvalidXmlChars before being stored, and other
                // types are stored as given. PropertyChanged fires on every assignment, even when
                // the value is unchanged.
                if (value is string str)
                    value = str.RemoveInvalidXmlChars();

                m_Value = value;
                OnPropertyChanged();
            }
        }

        [DataMember]
        public bool IsFixed
        {
            get { return m_IsFixed; }
            set
            {
                // Unlike Name, FriendlyName, Value, Category and HelpText, this setter and Sort's
                // notify and mark the parent dirty only when the value actually changes.
                if (m_IsFixed != value)
                {
                    m_IsFixed = value;
                    OnPropertyChanged();
                }
            }
        }

        [DataMember]
        public int Sort
        {
            get { return m_Sort; }
            set
            {
                if (m_Sort != value)
                {
                    m_Sort = value;
                    OnPropertyChanged();
                }
            }
        }

        [DataMember]
        public string Category { get => m_Category;
            set { 
                m_Category = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Left out of XML serialization but kept in the data contract.
        /// </summary>
        [XmlIgnore]
        [DataMember]
        public string HelpText { 
            get => m_HelpText;
            set
            {
                m_HelpText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters pass nothing.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName]string name = null)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));

            if (Parent != null)
            {
                Parent.IsDirty = true;
            }
        }
    }
    //=============================================================================
    public class qtCustomProductProperties : ObservableCollection<qtCustomProductProperty>
    {
        public qtCustomProductProperties()
        {

        }

        public qtCustomProductProperties(qtCustomProductProperties source)
        {
        }
    }

}
