/*
 * Code-behind for the contact import dialog. It forwards the browse, cancel and import buttons to
 * the ContactImportViewModel that XAML supplies as DataContext, and closes with a DialogResult
 * that tells the opener whether an import finished.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Telerik.Windows.Controls;

namespace Quoter.ImportExport.Contacts;

/// <summary>
/// Interaction logic for ContactImportWindow.xaml
/// </summary>
public partial class ContactImportWindow : RadWindow
{
    private ContactImportViewModel ViewModel;

    #region Constructors

    public ContactImportWindow()
    {
        Telerik.Windows.Controls.Navigation.RadWindowInteropHelper.SetShowInTaskbar(this, true);
        Telerik.Windows.Controls.Navigation.RadWindowInteropHelper.SetAllowTransparency(this, false);
        InitializeComponent();
        // The view model comes from the DataContext set in XAML, so it can only be read after
        // InitializeComponent has run.
        this.ViewModel = this.DataContext as ContactImportViewModel;
    }

    #endregion Constructors

    #region Methods

    private void btnBrowse_Click(object sender, RoutedEventArgs e)
    {
        OpenFileDialog dlg = new()
        {
            DefaultExt = ".csv",
            Filter = "CSV, Text or Excel Files (*.csv, *.txt, *.xlsx)|*.csv;*.xlsx;*.txt"
        };
        // ShowDialog returns false when the user cancels, and then nothing is loaded.
        if (dlg.ShowDialog().Value)
        {
            this.txtImportFile.Text = dlg.FileName;
            // The workbook is read off the UI thread so the window stays responsive while the file
            // is parsed.
            Task.Run(() =>
            {
                this.ViewModel.LoadSheetNames(dlg.FileName);
                if (this.ViewModel.SheetNames.Count() == 1) this.ViewModel.LoadFileHeaders(dlg.FileName, this.ViewModel.SheetNames.First());
            });
        }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
        this.Close();
    }

    /// <summary>
    /// This handler is async void because it is an event handler. Exceptions from PerformImport are
    /// caught here, so after a failure the window stays open and the user can try again.
    /// </summary>
    private async void Import_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            string summary = await this.ViewModel.PerformImport();
            MessageBox.Show(summary, "Contact Import Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            this.DialogResult = true;
            this.Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show("Contact import failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    #endregion Methods
}
