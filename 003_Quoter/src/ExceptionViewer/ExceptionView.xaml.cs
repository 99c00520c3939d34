using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Quoter.ExceptionViewer
{
    /// <summary>
    /// Interaction logic for ExceptionView.xaml
    /// </summary>
    public partial class ExceptionView : System.Windows.Controls.UserControl
    {
        public ExceptionView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Static manager that can be used anywhere in the app to add exceptions
    /// to the console view. Set the ViewModel in your views so that it can
    /// be used here.
    /// </summary>
    static class ExceptionViewManager
    {
        /// <summary>
        /// ExceptionView for this application.
        /// </summary>
        public static ExceptionViewModel ViewModel { get; set; }

        /// <summary>
        /// Before any ExceptionViewModel has been constructed, ViewModel is null and the exception
        /// is dropped without notice.
        /// </summary>
        internal static void AddException(Exception ex)
        {
            if (ViewModel != null)
                ViewModel.AddException(ex);
        }

        internal static void SetViewModel(ExceptionViewModel model)
        {
            // Each new ExceptionViewModel replaces the previous one here, so only the most
            // recently created one receives exceptions.
            ViewModel = model;
        }
    }
}
