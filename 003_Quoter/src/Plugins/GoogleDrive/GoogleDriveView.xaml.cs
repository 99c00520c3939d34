/*
 * Code-behind for the Google Drive user control, whose constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quoter.Plugins.GoogleDrive
{
    public partial class GoogleDriveView : UserControl
    {
        #region Constructor

        public GoogleDriveView()
        {
            InitializeComponent();
        }

        #endregion Constructor
    }

}
