/*
 * Downloads and applies any update published under the server's URL using Squirrel, logging every
 * exception instead of letting it escape to the caller.
 */
using Squirrel;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Quoter.Updater
{
    class Update
    {

        internal async Task CheckForUpdates()
        {
            try
            {
                string commsServer = HelperFunctions.GetServerURL();
                string updateLocation = commsServer + "/SytaBex";

                // The manager is disposed as soon as the update attempt ends, whether or not it
                // succeeds.
                using (var mgr = new UpdateManager(updateLocation))
                {
                    var entry = await mgr.UpdateApp();
                }
            }

            catch (WebException e)
            {
                // Network failures are logged the same way as any other exception below.
                App.EmergencyWriteLog(e);
            }

            catch (Exception e)
            {
                App.EmergencyWriteLog(e);
            }


        }

    }
}
