/*
 * RadButton subclass whose appearance is defined in its XAML; the code only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Controls
{
    /// <summary>
    /// Interaction logic for DeleteButton.xaml
    /// </summary>
    public partial class DeleteButton : Telerik.Windows.Controls.RadButton
    {
        public DeleteButton()
        {
            InitializeComponent();
        }
    }
}
