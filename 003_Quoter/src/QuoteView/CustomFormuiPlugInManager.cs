using Quoter;
using System.Runtime.Loader;

namespace Quoter.QuoteView
{
}
