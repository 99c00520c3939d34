/*
 * Derives from Tutorial with nothing beyond a constructor calling base().
 */
using System.Windows;
using System.Windows.Controls;

namespace Quoter.Tutor.Tutorials
{
  class QuoteOptionsTutorial : Tutorial
  {
    public QuoteOptionsTutorial()
      : base()
    {

    }
  }
}
