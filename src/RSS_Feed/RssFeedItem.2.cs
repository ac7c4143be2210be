using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Soccer_News.RSS_Feed
{
    /*
     * Represents a single item in a RSS feed.
     */
    public partial class RssFeedItem
    {
        /// <summary>
        /// Title, Description and Link are set only after each is found non-empty, so CorrectItems
        /// and correctURL can rely on them not being null.
        /// </summary>
        public String Title { get; set; } // item's title
        public String Description { get; set; } // item's description
        public String Link { get; set; } // link of original source
        public String ThumbNail { get; set; } // common value for all item Feeds
        public String PubDate { get; set; } // publishing date

        /// <summary>
        /// Only items still valid after parsing are added to the feed list.
        /// </summary>
        public bool isValid; // to tell if a download was unsuccessful

        // Used to correct words that aren't fully downloded
        public void CorrectItems()
        {
            // This appends an ellipsis unless one is already there, so a second call changes
            // nothing.
            if ( !Title.EndsWith("...") )
                Title += "...";
            if (!Description.EndsWith("..."))
                Description += "...";
        }
        public RssFeedItem()
        {
            isValid = true;
        }
        /// <summary>
        /// This is used for the error entry added when a download fails. Its link is plain text,
        /// not a URL.
        /// </summary>
        public RssFeedItem(string title, string description,string link)
        {
            Title = title;
            Description = description;
            Link = link;
            isValid = true; // assume that this is true because it was set 
        }
        public void correctURL() {
            if (!Link.StartsWith("http://")) {
                Link = "http://sports.yahoo.com/soccer/" + Link;
            }
        }
        public RssFeedItem InvalidateItem()
        {
            isValid = false; // make this item not valid
            // This returns the same item so ReadItem can stop early in a single return statement.
            return this; // give us ourself
        }
    }
}
