using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView
{
}
