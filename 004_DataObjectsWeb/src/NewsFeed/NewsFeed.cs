/*
 * NewsFeedList wraps a list of NewsFeedItem, and each item carries its own NewsFeedComment list.
 * The fields are public and lowercase, and the default Json.NET resolver keeps member names as
 * written, so JSON keys match them exactly, as with comment_list.
 */
using System;
using System.Collections.Generic;

namespace DataObjects.Web.NewsFeed
{
    public class NewsFeedList : DataObjectBase
    {
        public List<NewsFeedItem> Items;
    }

    /// <summary>
    /// This class does not derive from DataObjectBase, so an item is serialized through its
    /// NewsFeedList rather than by a ToJson call of its own.
    /// </summary>
    public class NewsFeedItem
    {
        public int id;
        public int uid;
        public int origuid;
        public int itype;
        public DateTime time;
        public string content;
        public string uname;
        public string origuname;
        public string email;
        public string origemail;
        public int likes;
        public int comments;
        public bool liked;
        public double value;
        public bool hidden;
        public int dataid;
        public bool privateitem;
        public int teamid;
        public string teamname;
        public List<NewsFeedComment> comment_list;
    }

    public class NewsFeedComment : DataObjectBase
    {
        public int id;
        public int itemid;
        public int uid;
        public DateTime time;
        public string comment;
        public string uname;
        public string email;
    }

    public class NewsFeedType : DataObjectBase
    {
        public int itype;
        public string name;
        public string format;
    }
}
