/*
 * Subclasses Tutorial, contributing only a parameterless constructor that calls base().
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Tutor.Tutorials
{
  class LeadsTutorial : Tutorial
  {
    public LeadsTutorial()
      : base()
    {

    }
  }
}
