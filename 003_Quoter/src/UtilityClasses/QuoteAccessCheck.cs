/*
 * Decides whether the signed-in user may open a given quote. It answers from local session rights
 * first and asks the server only when those do not grant access. Any failure is logged and treated
 * as no access.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using SytaBex.Models;
using SytaBex.ClientAPI.Exceptions;
using NLog;

namespace Quoter.UtilityClasses;

public static class QuoteAccessCheck
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public static async Task<bool> CanAccess(int quoteId, int? createdByUserId)
    {
        try
        {
            // Because && binds tighter than ||, owning the quote or having ViewAllQuotes is enough
            // on its own, while the two team-member flags must both be set.
            if (createdByUserId == Global.APIClient?.Session?.User?.UserID
                    //for reminders active when my quote expiring is false, to avoid attempting to download someone else's quote
                    || (Global.CurrentSecurity?.ViewAllQuotes ?? false)
                    || (Global.APIClient?.Session?.TeamMember?.CanOpenQuotes ?? false) 
                    && (Global.APIClient?.Session?.TeamMember?.CanSeeCompany ?? false))
                return true;
            
            //this checks the user and the user team's hierarchy
            return
                await
                    Global.APIClient.Quotes.CanBeOpenedBy(quoteId,
                        Global.APIClient.Session.User.UserID);
        }
        catch (APICommunicationException apiException)
        {
            // A Forbidden response is an expected denial, so it is logged only at trace level.
            if (apiException.StatusCode == HttpStatusCode.Forbidden)
                Logger.Trace(apiException, "Checked for access to open quote id {0} and received {1} so no access granted", quoteId, apiException.StatusCode);
            else
                Logger.Error(apiException, "Unable to retrieve quote to check access, received code {0}", apiException.StatusCode);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Unable to retrieve quote to check access");
        }
        // Every caught exception falls through to false.
        return false;
    }
}
