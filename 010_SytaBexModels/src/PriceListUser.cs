/*
 * Links a price list to an optional user and an optional team.
 */
namespace SytaBex.Models
{
    public class PriceListUser
    {
        public int fidPriceList { get; set; }
        public int? fidUser { get; set; }
        public int? fidTeam { get; set; }
    }
}
