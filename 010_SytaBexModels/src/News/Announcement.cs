/*
 * Pairs announcement text with a user id, as public fields.
 */
namespace SytaBex.Models.News
{
    public class Announcement
    {
        public int idUser;
        public string Content;
    }
}
