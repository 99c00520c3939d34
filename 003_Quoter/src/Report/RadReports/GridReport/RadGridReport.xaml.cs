using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Quoter.Report.RadReports.GridReport
{
   public partial class RadGridReport : UserControl
   {
      private EventHandler OnRadGridReport_ReportDataRefreshed;
      public RadGridReport()
      {
         InitializeComponent();
         OnRadGridReport_ReportDataRefreshed = new EventHandler(RadGridReport_ReportDataRefreshed);
      }

      private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         if (e.OldValue is ViewModel oldModel)
            oldModel.ReportDataRefreshed -= OnRadGridReport_ReportDataRefreshed;
         if (e.NewValue is ViewModel newModel)
            newModel.ReportDataRefreshed += OnRadGridReport_ReportDataRefreshed;
      }

      private void RadGridReport_ReportDataRefreshed(object sender, EventArgs e)
      {
         // The event is raised from the background fetch task, so the grid update is marshalled
         // onto the UI thread.
         Application.Current.Dispatcher.InvokeAsync(() =>
         {
            // Clearing first forces a rebind and column regeneration even when the same Rows
            // instance is assigned again.
            radGrid.ItemsSource = null;
            radGrid.ItemsSource = ((ViewModel)sender).Rows;
         });
      }


      /// <summary>
      /// User Types are transient in the rows.  Best thing to do is make a sample of the entire set of objects and then infer the type,
      /// or just make it a string
      /// </summary>
      private void OnGridAutoGeneratingColumn(object sender, GridViewAutoGeneratingColumnEventArgs e)
      {
         if (e.Column is GridViewDataColumn gcol)
         {
            try
            {
               var grdview = ((RadGridView)sender);
               if (grdview.ItemsSource is Telerik.Windows.Data.QueryableCollectionView dataObjects)
               {
                  // Potential for an awful lot of iterations to run through
                  //  - on the IEnumerable to find the first non-null row
                  //    and determine type.  Once found, no further iteration is needed.
                  //
                  //  I have to believe that typing should really be determined on the server
                  //  side when the report is first downloaded and packaged up for consumption.
                  //  It should be able to tell by a row or two what all the types are before
                  //  it starts serializing everything.
                  var objRows = dataObjects.SourceCollection.Cast<object>().ToList();
                  var typeResolved = false;
                  string colName = e.Column.UniqueName;

                  // Stops at the first row whose value fixes a type. If every value is null or
                  // typed object, the column falls back to string.
                  foreach (object item in objRows)
                  {
                     if (item is DynamicRow row)
                     {
                        typeResolved = ResolveTypeForColumn(colName, gcol, row);
                     }
                     if (typeResolved)
                        break;
                  }

                  if (!typeResolved)
                  {
                     gcol.DataType = typeof(string);
                     gcol.FilterMemberType = typeof(string);

                     gcol.ColumnFilterDescriptor.FieldFilter.Filter1.Operator = Telerik.Windows.Data.FilterOperator.Contains;  // not sure about contains
                  }
                  ApplyDisplayFormat(colName, gcol, objRows);
               }
            }
            catch (Exception) { }
         }
      }

      private bool ResolveTypeForColumn(string colName, GridViewDataColumn gcol, DynamicRow row)
      {
         // A null here means this row cannot decide the type, so the caller moves on to the next
         // row.
         object rowVal = row[colName];
         if (rowVal != null)
         {
            Type propType = rowVal.GetType();
            if (propType != typeof(object))
            {
               if (propType.IsValueType)
               {
                  // Value types become Nullable (e.g. double becomes double?) so rows with null in
                  // this column still fit the column type.
                  propType = typeof(Nullable<>).MakeGenericType(propType);
               }
               gcol.DataType = propType;
               gcol.FilterMemberType = propType;
            }
            if (propType == typeof(string))
            {
               gcol.ColumnFilterDescriptor.FieldFilter.Filter1.Operator = Telerik.Windows.Data.FilterOperator.Contains;
            }
            // Only a concrete runtime type counts as resolved.
            return propType != typeof(object);
         }
         return false;
      }

      // Applies standard display formatting to numeric and date columns based on type and value.
      // Numeric columns get a thousands-separator format; date columns whose rows all share the
      // same time-of-day (i.e. the time is synthesized) get a date-only format instead of a
      // misleading time component.  Columns with mixed or meaningful times are left untouched.
      private static void ApplyDisplayFormat(string colName, GridViewDataColumn column, IEnumerable<object> dataObjects)
      {
         // Unwraps Nullable so that double? is checked as double.
         Type columnType = column.DataType != null ? Nullable.GetUnderlyingType(column.DataType) ?? column.DataType : null;

         if (IsNumericType(columnType))
         {
            // # means exact digits only - This format will drop trailing 0's
            column.DataFormatString = "#,##0.############################";
         }
         else if ((columnType == typeof(DateTime) || columnType == typeof(DateTimeOffset)) && ContainsDatesWithOneTimeValue(colName, dataObjects))
         {
            // Short date pattern of the current culture.
            column.DataFormatString = "d";
         }
      }

      // True when every non-null value in the column is a date and they all share one time of
      // day — a sign the time is synthesized/irrelevant, so a date-only format is appropriate.
      // Dates with differing times (a meaningful report timestamp) yield false so the column is
      // left with its natural full display.
      private static bool ContainsDatesWithOneTimeValue(string colName, IEnumerable<object> dataObjects)
      {
         TimeSpan? timeOfDay = null;
         bool sawDate = false;

         // Null cells are skipped. A column with no dates at all returns false through sawDate.
         foreach (var row in dataObjects.OfType<DynamicRow>())
         {
            object rowVal = row[colName];
            if (rowVal == null)
            {
               continue;
            }

            TimeSpan? rowTimeOfDay = rowVal switch
            {
               DateTime dt => dt.TimeOfDay,
               DateTimeOffset dto => dto.TimeOfDay,
               _ => null
            };

            // Any non-date value disqualifies the whole column.
            if (rowTimeOfDay == null)
            {
               return false;
            }

            sawDate = true;
            // For example, 09:00 and 09:00 gives true, while 09:00 and 14:30 gives false. A single
            // dated row gives true.
            if (timeOfDay != null && timeOfDay != rowTimeOfDay)
            {
               return false;
            }
            else
            {
               timeOfDay = rowTimeOfDay;
            }
         }

         return sawDate;
      }

      private static bool IsNumericType(Type type)
      {
         if (type == null || type.IsEnum)
         {
            return false;
         }

         // Only decimal, double and single count as numeric. Integer columns get no separator
         // format.
         switch (Type.GetTypeCode(type))
         {
            case TypeCode.Decimal:
            case TypeCode.Double:
            case TypeCode.Single:
              return true;
            default:
               return false;
         }
      }
   }
}
