/*
 * Defines a product style: a name, a base kind from ProductStyleEnum, a unit label, axis labels
 * and a default flag, each of which notifies only when its value actually changes. FinalUnits adds
 * a power sign to the unit label according to the kind, and ToString combines it with the name for
 * display. Clone produces a shallow copy with its id reset to zero.
 */
using Newtonsoft.Json;
using Quoter.Integration.ServerSync;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Quoter
{
    public enum ProductStyleEnum
    {
        Units,
        Area,
        Volume,
        Angle
    }

    [XmlType("ProductStyle")]
    [DataContract]

    public class qtProductStyle : NotifyingSyncedRecord<qtProductStyle>
    {
        private string m_Name;
        private ProductStyleEnum m_BaseStyle;
        private bool m_DefaultStyle;
        private string m_UnitLabel;
        private string m_XLabel;
        private string m_YLabel;
        private string m_ZLabel;

        //---------------------------------------------------------------------------		
        public qtProductStyle() : base("product_styles")
        {

        }

        [DataMember]
        public string Name
        {
            get { return m_Name; }
            set {
                if (m_Name != value)
                {
                    m_Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Json.NET serializes this as the enum member name, such as "Area", rather than as its
        /// number.
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ProductStyleEnum BaseStyle
        {
            get { return m_BaseStyle; }
            set {
                if (m_BaseStyle != value)
                {
                    m_BaseStyle = value;
                    OnPropertyChanged("BaseStyle");
                }
            }
        }

        [DataMember]
        public int idProductStyle
        {
            get { return this.ID; }
            set 
            {
                if (this.ID != value)
                {
                    this.ID = value;
                    OnPropertyChanged("StyleID");
                }
            }
        }

        /// <summary>
        /// Has no DataMember attribute, so unlike the other properties it is left out of
        /// data-contract serialization.
        /// </summary>
        public bool DefaultStyle
        {
            get { return m_DefaultStyle; }
            set {
                if (m_DefaultStyle != value)
                {
                    m_DefaultStyle = value;
                    OnPropertyChanged("DefaultStyle");
                }
            }
        }

        [DataMember]
        public string UnitLabel
        {
            get { return m_UnitLabel; }
            set {
                if (m_UnitLabel != value)
                {
                    m_UnitLabel = value;
                    OnPropertyChanged("UnitLabel");
                }
            }
        }

        [DataMember]
        public string XLabel
        {
            get { return m_XLabel; }
            set {
                if (m_XLabel != value)
                {
                    m_XLabel = value;
                    OnPropertyChanged("XLabel");
                }
            }
        }

        [DataMember]
        public string YLabel
        {
            get { return m_YLabel; }
            set {
                if (m_YLabel != value)
                {
                    m_YLabel = value;
                    OnPropertyChanged("YLabel");
                }
            }
        }

        [DataMember]
        public string ZLabel
        {
            get { return m_ZLabel; }
            set {
                if (m_ZLabel != value)
                {
                    m_ZLabel = value;
                    OnPropertyChanged("ZLabel");
                }
            }
        }

        public string FinalUnits
        {
            get
            {
                // For UnitLabel "m", Area gives "m²" and Volume gives "m³", while Units and Angle
                // leave the label unchanged. A null label with Area yields just "²", because
                // string concatenation treats null as empty.
                string sResult = m_UnitLabel;

                switch (m_BaseStyle)
                {
                    case ProductStyleEnum.Units:
                        break;
                    case ProductStyleEnum.Area:
                        sResult += "²";
                        break;
                    case ProductStyleEnum.Volume:
                        sResult += "³";
                        break;
                }

                return sResult;
            }
        }

        public override string ToString()
        {
           // A null, empty or whitespace UnitLabel shows the bare name. Otherwise Name "Floor"
           // with label "m" and Area gives "Floor (m²)".
           if (!string.IsNullOrWhiteSpace(m_UnitLabel))
            return string.Format("{0} ({1})", m_Name, FinalUnits);
            else
                return m_Name;
        }

        public qtProductStyle Clone()
        {
            // MemberwiseClone copies fields only, so reference-type fields are shared with the
            // original. Resetting the id through the setter raises a change notification when the
            // id was nonzero.
            qtProductStyle clone = (qtProductStyle)this.MemberwiseClone();
            clone.idProductStyle = 0;


            return clone;
        }
    }
}
