/*
 * Outcome for one client in a merge; MergeSuccess starts false.
 */
namespace SytaBex.Models
{
    public class MergeClientResult
    {
        public int idClient { get; set; }
        public bool MergeSuccess { get; set; } = false;
        public string ErrorMessage { get; set; }

    }
}
