/*
 * Derives from Tutorial, declaring only an empty constructor that calls base().
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Tutor.Tutorials
{
  class DashboardTutorial : Tutorial
  {
    public DashboardTutorial()
      : base()
    {

    }
  }
}
