/*
 * Prism event that uses itself as its payload, reporting the target version and the percentage of
 * progress so far.
 */
using Prism.Events;
namespace Quoter.Events
{
    public class UpdateProgress: PubSubEvent<UpdateProgress>
    {
        public string UpdatingToVersion { get; set; }
        public double ProgressPercentage { get; set; }

    }
}
