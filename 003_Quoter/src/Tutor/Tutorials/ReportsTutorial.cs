/*
 * Subclasses Tutorial, adding only an empty parameterless constructor that calls base().
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Tutor.Tutorials
{
  class ReportsTutorial : Tutorial
  {
    public ReportsTutorial()
      : base()
    {

    }
  }
}
