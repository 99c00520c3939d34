/*
 * Names the client to keep and the ids of the clients merged into it.
 */
namespace SytaBex.Models
{
    public class ClientMerge
    {
        public int TargetClientId;
        public int[] MergeClientIds;
    }
}
