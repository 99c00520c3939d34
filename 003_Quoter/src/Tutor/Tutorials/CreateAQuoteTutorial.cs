/*
 * Subclasses Tutorial with just a parameterless constructor that calls base().
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Tutor.Tutorials
{
  class CreateAQuoteTutorial : Tutorial
  {
    public CreateAQuoteTutorial()
      : base()
    {

    }
  }
}
