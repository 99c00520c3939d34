/*
 * Pairs a user's id and name with that user's target value.
 */
namespace SytaBex.Models.Targets
{
    public class TeamMemberTarget
    {
        public int idUser { get; set; }
        public string UserName { get; set; }
        public double Value { get; set; }
    }
}
