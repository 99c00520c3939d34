/*
 * Describes a fixed property definition for products: a name, a default value, a sort position, a
 * category and help text, keyed by the base record's ID. Every setter first compares with the
 * stored value and raises OnPropertyChanged with the property's name only on an actual change.
 * Assigning the same value again therefore produces no notification.
 */
using Quoter.Integration.ServerSync;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Quoter
{
    [DataContract]
    public class qtProductFixedProperty : NotifyingSyncedRecord<qtProductFixedProperty>
    {
        private string m_Name;
        private string m_DefaultValue;
        private int m_Sort;
        private string m_Category;
        private string m_HelpText;

        //---------------------------------------------------------------------------		
        public qtProductFixedProperty() : base("product_fixed_properties")
        {

        }

        /// <summary>
        /// Aliases the base ID and notifies under idProductFixedProperty when it changes.
        /// </summary>
        [DataMember]
        public int idProductFixedProperty
        {
            get { return this.ID; }
            set
            {
                if (this.ID != value)
                {
                    this.ID = value;
                    OnPropertyChanged("idProductFixedProperty");
                }
            }
        }

        /// <summary>
        /// MaxLength records limits of 96, 512, 128 and 1024 characters on Name, DefaultValue,
        /// Category and HelpText. The setters themselves store longer strings unchanged, leaving
        /// any check to code that reads the annotations.
        /// </summary>
        [DataMember]
        [MaxLength(96)]
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        [DataMember]
        [MaxLength(512)]
        public string DefaultValue
        {
            get { return m_DefaultValue; }
            set
            {
                if (m_DefaultValue != value)
                {
                    m_DefaultValue = value;
                    OnPropertyChanged("DefaultValue");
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
                    OnPropertyChanged("Sort");
                }
            }
        }

        [DataMember]
        [MaxLength(128)]
        public string Category { get => m_Category;
            set
            {
                if (m_Category != value)
                {
                    m_Category = value;
                    OnPropertyChanged("Category");
                }
            }
        }

        /// <summary>
        /// Excluded from XmlSerializer output but still part of the data contract.
        /// </summary>
        [XmlIgnore]
        [DataMember]
        [MaxLength(1024)]
        public string HelpText { 
            get => m_HelpText;
            set
            {
                if (m_HelpText != value)
                {
                    m_HelpText = value;
                    OnPropertyChanged("HelpText");
                }
            }
        }
    }
}
