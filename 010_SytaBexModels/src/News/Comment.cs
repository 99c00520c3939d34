/*
 * Holds one comment as public fields; NewsFeedItem keeps a list of these.
 */
using System;

namespace SytaBex.Models.News
{
    public class Comment
    {
        public int id;
        public int itemid;
        public int uid;
        public DateTime time;
        public String comment;
        public String uname;
        public String email; 
    }
}
