/*
 * Builds a random three-level hierarchy of data points for a pie chart report. The user can drill
 * into a selected slice, or step back out with a right click. A background task sets fixed session
 * IDs and runs a query for quotes tied to the org chart. Two recursive helpers turn an org-chart
 * node tree into data points and sum child values upward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using Quoter.Report.RadReports;
using Quoter.CompanyAdmin.OrgChart;

namespace Quoter.TestArea.TelChart
{
  /// <summary>
  /// Interaction logic for TestChartTest.xaml
  /// </summary>
  public partial class TestChartTest : Window
  {
    public TestChartTest()
    {
      InitializeComponent();

      HierarchicalDataSeries pie = new HierarchicalDataSeries();
      pie.Category = "A Fancy Report";

      Random random = new Random();
      HierarchicalDataPoint point;
      HierarchicalDataPoint scndPoint;
      HierarchicalDataPoint subPoint;
      for (int i = 0; i < 110; i++)
      {
        point = new HierarchicalDataPoint() { Value = random.NextDouble() * 100.0, Category = "Category " + i.ToString() };

        // Random.Next(3, 100) excludes its upper bound, so each category gets 3 to 99
        // subcategories and each subcategory gets 3 to 99 children; the tree holds between 990 and
        // 1,078,110 leaf points.
        int j = random.Next(3, 100);
        for (int a = 0; a < j; a++)
        {
          scndPoint = new HierarchicalDataPoint() { Value = random.NextDouble() * 100.0, Category = "SubCat " + i.ToString() + "." + a.ToString() };
          point.AddPoint(scndPoint);

          int m = random.Next(3, 100);
          for (int b = 0; b < m; b++)
          {
            subPoint = new HierarchicalDataPoint()
            {
              Value = random.NextDouble() * 100.0,
              Category = "SubCat " + i.ToString() + "." + a.ToString() + "." + b.ToString()
            };
            scndPoint.AddPoint(subPoint);
          }
        }

        // Top-level points are given the series as Parent, which is the link a right click on a
        // category climbs to return to the whole pie.
        point.Parent = pie;
        pie.Points.Add(point);
      }

      report.PieChartSelectionChanged += new EventHandler<ChartSelectionChangedEventArgs>(report_PieChartSelectionChanged);
      report.PieChartRightMouseDown += new EventHandler(report_PieChartRightMouseDown);

      report.DataContext = pie;

      Task task = new Task(Task_FetchData);
      task.Start();
    }

    void report_PieChartRightMouseDown(object sender, EventArgs e)
    {
      HierarchicalDataPoint dp = report.DataContext as HierarchicalDataPoint;
      // Moves up one level only when the shown context is a point that has a parent; otherwise the
      // view stays as it is.
      if (dp != null && dp.Parent != null)
      {
        report.DataContext = dp.Parent;
      }
    }

    void report_PieChartSelectionChanged(object sender, ChartSelectionChangedEventArgs e)
    {
      if(e.NewSelection != null)
      {
        // Drilling in is limited to selections with children, so clicking a leaf slice never
        // replaces the chart with an empty one.
        if (e.NewSelection.Points.Count > 0)
          report.DataContext = e.NewSelection;
      }
    }

    private void Task_FetchData()
    {
      // The query keeps quotes whose org-chart iLeft/iRight interval lies within the span of the
      // given user's own org-chart rows.
      string cmdText = @"select 
    idQuote as QuoteNumber,
    idUser,
    Status,
    concat(FirstName, ' ', Surname) as Name,
    ClientName,
    AverageSalesPrice,
    iLeft,
    iRight
from
    quotes
        join
    users ON quotes.fidUser = users.idUser
        left outer join
    org_chart ON org_chart.fidUser = quotes.fidUser
where
    quotes.fidCompany = @idcompany
    and iLeft >= (select Min(iLeft) from org_chart o where o.fidCompany = @idcompany and o.fidUser = @iduser)
    and iRight <= (select Max(iRight) from org_chart o where o.fidCompany = @idcompany and o.fidUser = @iduser)";

      // The session values set here are the ones substituted into the query text below.
      Global.Session.UniqueCompanyID = @"00000000-0000-0000-0000-000000000000";
      Global.Session.UserID = 23;
      Global.Session.CompanyID = 43;

      cmdText = cmdText.Replace("@idcompany", Global.Session.CompanyID.ToString());
      cmdText = cmdText.Replace("@iduser", Global.Session.UserID.ToString());


      List<string> list = Global.Session.GenericQuery(cmdText, null);
    }

    private void RecurseLoadOrgChartReport(CompanyAdmin.OrgChart.OrgChartNodeBase node, Report.RadReports.HierarchicalDataPoint point, Dictionary<int, Quoter.Report.RadReports.HierarchicalDataPoint> dictUserPoints)
    {
      Report.RadReports.HierarchicalDataPoint ndPoint = new Quoter.Report.RadReports.HierarchicalDataPoint();
      // User nodes are labelled with first name and surname, and all other nodes with their
      // division Label.
      ndPoint.Category = node is OrgChartNodeUser ? (node as OrgChartNodeUser).FirstName + " " + (node as OrgChartNodeUser).Surname : (node as OrgChartNodeDivision).Label;

      if (node is OrgChartNodeUser)
      {
        // Dictionary.Add throws ArgumentException if the same UserID appears twice in the tree.
        dictUserPoints.Add((node as OrgChartNodeUser).UserID, ndPoint);
      }

      point.AddPoint(ndPoint);
      foreach (OrgChartNodeBase n in node.Children)
      {
        RecurseLoadOrgChartReport(n, ndPoint, dictUserPoints);
      }
    }

    private double RecurseTotalDataPoints(Report.RadReports.HierarchicalDataPoint point)
    {
      if(point.Points.Count > 0)
      {
        foreach(Quoter.Report.RadReports.HierarchicalDataPoint pt in point.Points)
        {
          // Children are totalled first and added to this point's own Value, which is kept.
          // Example: a point of 5 with leaves of 2 and 3 becomes 10, and a second call on the same
          // tree would add the children again.
          point.Value += RecurseTotalDataPoints(pt);
        }
      }

      return point.Value;
    }
  }
}
