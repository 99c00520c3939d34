/*
 * Collects per-client merge outcomes through AddSuccess and AddError, each of which builds a
 * result, appends it to Results and returns it so the caller can adjust it. Results starts as an
 * empty list.
 */
using System.Collections.Generic;

namespace SytaBex.Models
{
    public class MergeClientResultSet
    {

        public int MasterClientId { get; set; }

        /// <summary>
        /// Starts false; AddError sets it to false and AddSuccess leaves it unchanged, so only a
        /// caller can make it true.
        /// </summary>
        public bool AllClientsMerged { get; set; }

        /// <summary>
        /// Contains results, but NOT necessarily in the same order as the list of clients to be merged
        /// </summary>
        public List<MergeClientResult> Results { get; set; } = new List<MergeClientResult>();

        public MergeClientResult AddSuccess(int clientId)
        {
            var result = new MergeClientResult
            {
                idClient = clientId,
                MergeSuccess = true
            };
            Results.Add(result);

            return result;
        }

        public MergeClientResult AddError(int clientId, string errorMessage)
        {
            var result = new MergeClientResult
            {
                idClient = clientId,
                ErrorMessage = errorMessage
            };

            Results.Add(result);

            AllClientsMerged = false;

            return result;
        }

    }
}
