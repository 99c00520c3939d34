/*
 * Derives from Tutorial, adding only a parameterless constructor that calls base().
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Tutor.Tutorials
{
  class CreateAProductTutorial : Tutorial
  {
    public CreateAProductTutorial():
      base()
    {

    }
  }
}
