/*
 * Code-behind for the login control. It uses the view model declared in the control's resources as
 * its data context.
 */
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Telerik.Windows.Controls;


namespace Quoter.LoginWindow
{
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
            // Give it the local ViewMode to bind to.
            DataContext = Resources["ViewModel"];
            LoginViewModel lm = DataContext as LoginViewModel;
            // Gives the view model a reference back to this view.
            lm.LoginViewElement = this;
        }
    }


}
