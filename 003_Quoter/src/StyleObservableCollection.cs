using System.Collections.ObjectModel;
using System.Windows;

namespace Quoter
{
    /** **********************************************************************************************
     * <summary>
     * 		This class houses a dynamic collection of .net styles.  </summary>
     * *********************************************************************************************
     */ 
    public class StyleObservableCollection : ObservableCollection<Style>
    {
        /** **********************************************************************************************
         * 	Empty constructor
         * **********************************************************************************************
         */
        public StyleObservableCollection() : base()
        {
        }
    }
}
