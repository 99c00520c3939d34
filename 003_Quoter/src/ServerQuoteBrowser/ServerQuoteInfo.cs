/*
 * A plain data record for one server quote row: settable auto-properties with no validation or
 * change notification, each starting at its type's default, so strings are null and dates are
 * DateTime.MinValue until assigned.
 */
using SytaBex.Models;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Windows;

namespace Quoter.ServerQuoteBrowser
{
  public class ServerQuoteInfo
  {
    public ServerQuoteInfo()
    {
    }

    public string ClientName { get; set; }
    public string UserName { get; set; }
    public string QuoteNumber { get; set; }
    public int QuoteID { get; set; }
    public double AverageValue { get; set; }
    public DateTime Created { get; set; }
    public DateTime Modified { get; set; }
    public string Status { get; set; }
    public string Reference { get; set; }
    public int Size { get; set; }
    public bool Deleted { get; set; }
  }

}
