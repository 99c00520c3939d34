/*
 * Loads a report's rows in the background and exposes them as a filterable grid view for display
 * and export. Refresh starts a fetch only when not busy and a refresh is needed; otherwise it just
 * raises ReportDataRefreshed so listeners rebind to the current rows. The fetch runs the report
 * for the definition and its execution parameters, wraps each returned string row in a DynamicRow,
 * assigns Rows on the UI thread, then raises both refresh notifications. IsBusy guards against
 * overlapping fetches and is cleared whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Quoter.Report.RadReports.GridReport
{
   public class ViewModel : ReportBase
   {
      private Task m_RefreshTask;
      private QueryableCollectionView m_Rows;

      internal override event EventHandler ReportDataRefreshed;

      // Rows report has been requested to transform - Ready to Export
      public QueryableCollectionView Rows
      {
         get { return m_Rows; }
         set
         {
            if (m_Rows != value)
            {
               m_Rows = value;
               OnPropertyChanged("Rows");
            }
         }
      }

      public ViewModel()
      {
         // Starts with an empty view so Rows is not null before the first fetch.
         m_Rows = new QueryableCollectionView(Array.Empty<object>()); 
      }

      public override void Refresh()
      {
         if (!IsBusy && NeedsRefresh)
         {
            IsBusy = true;
            m_RefreshTask = Task.Run(Task_FetchData);
         }
         else
         {
            ReportDataRefreshed?.Invoke(this, null); // Go ahead and cause a refresh to happen
         }
      }

      public override void Export(ReportBase.ExportType type, ReportBase.ExportViewType viewType)
      {
         // CurrentView exports the view's rows as currently shown; any other view type exports
         // every source row.
         ExportRows((viewType == ReportBase.ExportViewType.CurrentView ? Rows : Rows.SourceCollection).Cast<object>(), type);
      }

      public override void ExportRows(IEnumerable<object> rows, ReportBase.ExportType exportType )
      {
         base.ExportRows(rows, exportType);
      }

      private async Task Task_FetchData()
      {
         try
         {
            Status = "Downloading data...";

            List<String> eReturn = await Global.Session.RunReportAsync(Definition, GetAvailableExecutionParameters());

            if (eReturn != null)
            {
               Status = "Formatting data...";

               if (eReturn.Count == 0)
               {
                  Status = "No data retrieved.";
               }
               else
               {
                  m_RawData = eReturn.ToArray<object>();
                  
                  // Rows is replaced through the dispatcher because the grid binds to it and this
                  // code runs inside Task.Run.
                  Application.Current.Dispatcher.Invoke(() => Rows = new QueryableCollectionView(eReturn.Select(jsonrow => new DynamicRow(jsonrow))));

                  ReportDataRefreshed?.Invoke(this, null);
                  NotifyReportDataRefreshed();
                  NeedsRefresh = false;
               }
            }
            else
            {
               Status = "No data retrieved.";
            }
         }
         catch (Exception e)
         {
            // A failure leaves NeedsRefresh set so the next Refresh call fetches again.
            NeedsRefresh = true;
            Status = "There was an error generating the report. " + e.Message;
         }
         finally
         {
            IsBusy = false;
         }
      }
   }
}
