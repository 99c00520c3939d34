/*
 * Defines five product subclasses that differ from qtProduct in the ProductType they stamp on
 * themselves and in a small piece of selection state. Check and Radio have a Checked flag, Combo
 * has a SelectedIndex, Label adds nothing, and Custom gets a fresh ImageID. Each class offers the
 * same three constructors: a default one, one taking name, description and base price, and one
 * copying another qtProduct. Each constructor ends in a private Setup that runs after the base
 * constructor. qtProducts is an observable collection of products with no added behavior.
 */
using Quoter.UtilityClasses;
using System;
using System.Xml.Serialization;

namespace Quoter
{
    //===============================================================================
    public class qtProductCheck : qtProduct
    {
        private bool m_Checked;

        //-------------------------------------------------------------------------------
        public qtProductCheck()
        {
            Setup();
        }
        //-------------------------------------------------------------------------------
        public qtProductCheck(string sName, string sDescription, double dBasePrice)
            : base(sName, sDescription, dBasePrice)
        {

            // The base constructor handles the name, description and base price before Setup
            // stamps the type.
            Setup();
        }
        //-------------------------------------------------------------------------------
        public qtProductCheck(qtProduct source)
            : base(source)
        {
            Setup();
        }
        //-------------------------------------------------------------------------------
        private void Setup()
        {
            // Runs after the base constructor, so the Type set here replaces whatever the copy
            // constructor took from source. For example, new qtProductCheck(radioProduct) yields a
            // Check product.
            Type = ProductType.Check;
        }
        //-------------------------------------------------------------------------------
        public bool Checked
        {
            get { return m_Checked; }
            set {
                // Notifies with an explicitly given name on every assignment, even when the value
                // is unchanged.
                m_Checked = value;
                OnPropertyChanged("Checked");
            }
        }
    }

    //===============================================================================
    public class qtProductRadio : qtProduct
    {
        private bool m_Checked;
        //-------------------------------------------------------------------------------
        public qtProductRadio()
        {
            Setup();
        }
        //-------------------------------------------------------------------------------
        public qtProductRadio(string sName, string sDescription, double dBasePrice)
            : base(sName, sDescription, dBasePrice)
        {

            Setup();
        }
        //-------------------------------------------------------------------------------
        public qtProductRadio(qtProduct source)
            : base(source)
        {
            Setup();
        }
        //-------------------------------------------------------------------------------
        private void Setup()
        {
            // Follows the same order as the other Setup methods, so a copied product of any kind
            // becomes Radio.
            Type = ProductType.Radio;
        }
        //-------------------------------------------------------------------------------
        public bool Checked
        {
            get { return m_Checked; }
            set {
                    m_Checked = value;
                OnPropertyChanged("Checked");
            }
        }
    }

    
    //===============================================================================
    public class qtProductCombo : qtProduct
    {
        /// <summary>
        /// Stored as given, with no range check against a list of choices, so a value such as -1 is
        /// kept as is.
        /// </summary>
        private int m_SelectedIndex;

        //-------------------------------------------------------------------------------
        public qtProductCombo()
        {
            Setup();
        }
        //-------------------------------------------------------------------------------
        public qtProductCombo(string sName, string sDescription, double dBasePrice)
            : base(sName, sDescription, dBasePrice)
        {

            Setup();
        }
        //-------------------------------------------------------------------------------
        public qtProductCombo(qtProduct source)
            : base(source)
        {
            Setup();
        }
        //-------------------------------------------------------------------------------
        private void Setup()
        {
            Type = ProductType.Combo;
        }
        //-------------------------------------------------------------------------------
        public int SelectedIndex
        {
            get { return m_SelectedIndex; }
            set {
                    m_SelectedIndex = value;
                // Raises the change under "SelectedIndex" on every set, like Checked in the two
                // classes above.
                OnPropertyChanged("SelectedIndex");
            }
        }

    }

    //===============================================================================
    public class qtProductLabel : qtProduct
    {
        //-------------------------------------------------------------------------------
        public qtProductLabel()
        {
            Setup();
        }
        //-------------------------------------------------------------------------------
        public qtProductLabel(string sName, string sDescription, double dBasePrice)
            : base(sName, sDescription, dBasePrice)
        {

            Setup();
        }
        //-------------------------------------------------------------------------------
        public qtProductLabel(qtProduct source)
            : base(source)
        {
            Setup();
        }
        //-------------------------------------------------------------------------------
        private void Setup()
        {
            // Label keeps no selection state of its own; only its Type differs from qtProduct.
            Type = ProductType.Label;
        }
    }
    //=============================================================================
    public class qtProductCustom : qtProduct
    {

        //-------------------------------------------------------------------------------
        public qtProductCustom()
        {
            Setup();
        }
        //-------------------------------------------------------------------------------
        public qtProductCustom(string sName, string sDescription, double dBasePrice)
            : base(sName, sDescription, dBasePrice)
        {

            Setup();
        }
        //-------------------------------------------------------------------------------
        public qtProductCustom(qtProduct source)
            : base(source)
        {
            Setup();
        }
        //-------------------------------------------------------------------------------
        private void Setup()
        {
            Type = ProductType.Custom;
            // Every construction, including a copy, gets a new GUID ImageID, so a copied custom
            // product does not carry over its source's image key.
            this.ImageID = Guid.NewGuid().ToString();
        }
    }

    //===============================================================================
    public class qtProducts : System.Collections.ObjectModel.ObservableCollection<qtProduct>
    {
        //---------------------------------------------------------------------------
        public qtProducts()
            : base()
        {

        }

    }

}
