using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SytaBex.Models.News
{
    /// <summary>
    /// News feed entry; fields are serialized by their lower-case names, which clients depend on.
    /// </summary>
    public class NewsFeedItem
    {
        public int id;
        public int userid;
        public int original_user_id; //kept for posterity - actual creator if shared item
        public int type_id;
        /// <summary>
        /// Written as the enum name, not a number, in JSON.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public NewsItemType type;
        public DateTime time;   //posted
        public DateTime updated; //data updated (e.g. status change)
        public string content;  //message
        public string user_name;
        public string orig_user_name;
        public string email;
        public string orig_email;
        public int likes;
        public int comment_count;
        public bool liked_by_user;
        public double value; //monetary value if relevant
        public bool hidden; //defines if item is invisible/hidden
        public int dataid;
        public bool private_item;
        public int teamid;
        public string teamname;
        /// <summary>
        /// May be null when comments were not loaded.
        /// </summary>
        public List<Comment> comments;
    }
}
