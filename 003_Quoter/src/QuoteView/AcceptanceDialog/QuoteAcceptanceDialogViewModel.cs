/*
 * Holds the quote shown in the acceptance dialog and the option picked from it. It can also build
 * that quote from a qtQuote by copying the quote number and each option's name and summary prices.
 */
using SytaBex.Models;
using DataObjects.Web;
using System.Windows.Media.Effects;

namespace Quoter.QuoteView.AcceptanceDialog;

public class QuoteAcceptanceDialogViewModel : ViewModel
{
    #region Fields

    Quote _Quote;
    QuoteOption _SelectedOption;
    #endregion

    #region Properties

    public Quote Quote
    {
        get => _Quote;
        set => SetValue(ref _Quote, value);
    }

    public QuoteOption SelectedOption
    {
        get => _SelectedOption;
        set => SetValue(ref _SelectedOption, value);
    }
    /// <summary>
    /// This is null when Quote or its Options is null and -1 when SelectedOption is not in the
    /// list, for example while it is still unset. Otherwise it is the option's zero-based position.
    /// </summary>
    public int? SelectedOptionIndex => Quote?.Options?.IndexOf(SelectedOption);

    #endregion

    #region Construction

    public QuoteAcceptanceDialogViewModel()
    {
    }


    #endregion

    #region Data Loading

    /// <summary>
    /// Quote is replaced with a new one whose options follow quote.Options in the same order, and
    /// SelectedOption is left unchanged.
    /// </summary>
    public void PopulateFromQuote(qtQuote quote)
    {
        // Assumption: when this is called, User has already validated this as a valid option -  if not, it might explode the Dialog
        //             see: QuoteStatusViewModel.OptionNumberToAccept()

        Quote = new Quote
        {
            QuoteNumber = quote.QuoteNumber,
            Options = quote.Options.Select(o => new QuoteOption
            {
                OptionName = o.Name,
                BasePrice = o.Summary.BasePrice,
                SalesPrice = o.Summary.SalesPrice,
                GrossProfit = o.Summary.GrossProfit,
                Settlements = o.Summary.Settlement,
                Monthly = o.Summary.Monthly,
                OnceOff = o.Summary.OnceOff
            }).ToList()
        };

    }

    #endregion
}
