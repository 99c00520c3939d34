/*
 * A dialog for confirming a quote's acceptance that takes its view model from DataContext and
 * closes with true on confirm or false on cancel.
 */
using SytaBex.Models;
using System.Windows;

namespace Quoter.QuoteView.AcceptanceDialog;

public partial class QuoteAcceptanceDialog
{
    #region Properties

    public QuoteAcceptanceDialogViewModel ViewModel => DataContext as QuoteAcceptanceDialogViewModel;


    #endregion

    #region Construction

    public QuoteAcceptanceDialog()
    {
        InitializeComponent();
    }

    public QuoteAcceptanceDialog(Quote quote) : this()
    {
        // ViewModel reads DataContext, so InitializeComponent must already have set a
        // QuoteAcceptanceDialogViewModel there.
        ViewModel.Quote = quote;
    }

    #endregion

    #region Event Handling

    void ConfirmAcceptance_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    #endregion
}
