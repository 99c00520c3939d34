/*
 * Code-behind for the save progress window; setting ViewModel also makes it the DataContext, so
 * the XAML bindings read progress and status from that same view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for PackageSaveDialog.xaml
    /// </summary>
    public partial class PackageSaveDialog : Window
    {
        private PackageSaveViewModel m_viewModel = null;
        public PackageSaveViewModel ViewModel
        {
            get
            {
                return m_viewModel;
            }
            set
            {
                m_viewModel = value;
                DataContext = m_viewModel;
            }
        }

        public PackageSaveDialog()
        {
            InitializeComponent();
        }
    }
}
