/*
 * Feedback dialog: OK sends the selected feedback type and the entered text through
 * Global.Session, then closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using FontAwesome5;
using Telerik.Windows.Controls;
using Quoter.Extensions;

namespace Quoter
{
public partial class FeedbackWindow : RadWindow
{
    public FeedbackWindow()
    {
        InitializeComponent();
    }

    private void OnButtonOk_Click(object sender, RoutedEventArgs e)
    {
        Global.Session.SendFeedback(GetFeedbackTypeString(), textContent.Text);

        Close();
    }

    private string GetFeedbackTypeString()
    {
        // Options are checked in a fixed order, so the first checked one wins; with none checked
        // the type is an empty string.
        if (typeHelp.IsChecked.GetValueOrDefault()) return "Support";
        else if (typeReferral.IsChecked.GetValueOrDefault()) return "Referral";
        else if (typeBug.IsChecked.GetValueOrDefault()) return "Bug";
        else if (typeSuggestion.IsChecked.GetValueOrDefault()) return "Suggestion";
        else return string.Empty;
    }
}
}
