/*
 * Wraps one QuoteHeader as a row in the quote browser and pushes two edits to the server in the
 * background. Setting AssignedTo to a user reassigns the quote, while
 * SetAssignedToWithoutServerUpdate only shows a value; ExpectedClosureDate writes to the header
 * and is sent once _loaded is true. Server failures are shown in a message box on the UI thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using QuoteTemplateGenerator;
using Quoter.Events;
using SytaBex.Models;
using Quoter.Leads;
using Telerik.Windows.Controls;

namespace Quoter.ServerQuoteBrowser
{
  public class ServerQuoteViewModel : ViewModel
  {

    private bool _Selected;
    /// <summary>
    /// Stays false until set from outside, so initial dates can be filled in without a server call.
    /// </summary>
    internal bool _loaded = false;
    private LeadsAssignToUserModel _AssignedTo = null;
    public ServerQuoteViewModel()
    {
      
    }

    public ServerQuoteViewModel(QuoteHeader quoteHeader)
    {
      this.Quote = quoteHeader;
    }
    public QuoteHeader Quote { get; set; }

    public LeadsAssignToUserModel AssignedTo
    {
      get => _AssignedTo;
      set => SetValueIfChanged(_AssignedTo, value, v =>
      {
        _AssignedTo = v;
        if (v != null)
        {
          var task = Task.Run(() => this.AssignQuoteTask(Quote.QuoteNumber, v));
        }
      });
    }

    public bool Selected
    {
      get => _Selected;
      set
      {
        SetValueIfChanged(ref _Selected, value);
      }
    }

    /// <summary>
    /// Quote must be set before these members are read; the parameterless constructor leaves it
    /// null.
    /// </summary>
    public string UserName
    {
      get => this.Quote.UserName;
      set
      {
        this.Quote.UserName = value;
        RaisePropertyChanged(nameof(UserName));
      }
    }

    public DateTime? ExpectedClosureDate
    {
      get => this.Quote.ExpectedClosureDate;
      set => SetValueIfChanged(this.Quote.ExpectedClosureDate, value,v=>
      {
        this.Quote.ExpectedClosureDate = v;
        if (_loaded)
        {
          Task.Factory.StartNew(async () =>
          {
            try
            {
              // A cleared date is sent as the current time rather than as null.
              await Global.Session.SetQuoteClosureDate(this.Quote.idQuote, v ?? DateTime.Now);
            }
            catch (Exception ex)
            {
              Application.Current.Dispatcher.Invoke(() =>
              {
                MessageBox.Show($"Unable to set the expected closure date: {ex.Message}");
              });
            }
          });
        }

      });
    }

    internal void SetAssignedToWithoutServerUpdate(LeadsAssignToUserModel user)
    {
      this._AssignedTo = user;
      RaisePropertyChanged(nameof(AssignedTo));
    }

    /// <summary>
    /// The server call runs first, so the local user name, owner id and QuoteAssigned event change
    /// only after it succeeds.
    /// </summary>
    private async Task AssignQuoteTask(string quoteNumber, LeadsAssignToUserModel userTarget)
    {
      try
      {
        await Global.APIClient.Quotes.ReassignQuote(quoteNumber, userTarget.UserID);
        // Update the UI or do any other processing here
        this.UserName = userTarget?.FirstName + " " + userTarget?.Surname;
        this.Quote.fidUser = userTarget.UserID;
        Global.EventAggregator.GetEvent<QuoteAssigned>().Publish(this.Quote);
      }
      catch (Exception ex) 
      {
        Application.Current.Dispatcher.Invoke(() =>
        {
           MessageBox.Show( $"Unable to assign quote to {userTarget.FirstName} {userTarget.Surname}: {ex.Message}");
        });
      }
    }


  }
}
