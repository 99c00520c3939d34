/*
 * Derives from Tutorial, declaring just a parameterless constructor that calls base().
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Tutor.Tutorials
{
  class TargetTutorial : Tutorial
  {
    public TargetTutorial()
      : base()
    {

    }
  }
}
