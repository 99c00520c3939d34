/*
 * Prism pub/sub event that hands subscribers a CompanyAdminViewModel.PageSelection value when
 * published.
 */
using Prism.Events;
using Quoter.CompanyAdmin.New.Models;

namespace Quoter.Events
{
    public class CompanyAdminViewSelect : PubSubEvent<CompanyAdminViewModel.PageSelection> { }
}
