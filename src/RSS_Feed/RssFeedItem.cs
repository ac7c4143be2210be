using System;
using System.Net;
using System.Text.RegularExpressions;

namespace Soccer_News.RSS_Feed
{
    /*
     * Represents a single item in a RSS feed.
     */
    public class RssFeedItem
    {
        /// <summary>
        /// Fallback image path for items built without a thumbnail, such as the loading
        /// placeholder.
        /// </summary>
        public static string DEFAULT_THUMBNAIL = "/NoImage.png";

        public string Title { get; set; }
        public string Link { get; set; }
        public string PubDate { get; set; }
        public string Description { get; set; }
        public string ThumbNail { get; set; }
        /// <summary>
        /// Only items still valid after parsing are added to the feed list.
        /// </summary>
        public bool isValid { get; set; } // to tell if a download was unsuccessful

        /// <summary>
        /// isValid starts true so items are kept unless InvalidateItem is called.
        /// </summary>
        public RssFeedItem()
        {
            //Initialized so that the RSS doesn't take out junk items
            isValid = true;
        }

        public RssFeedItem(string title, string link, string pubDate, string thumbNailURL, string description)
        {
            Title = title;
            Link = link;
            PubDate = pubDate;
            ThumbNail = thumbNailURL;
            Description = description;
            // Date trimming runs before description cleanup; the three-argument form skips cleanup
            // since its description is empty.
            ProcessDate();
            CorrectDescription();
        }

        /// <summary>
        /// This is used for the loading placeholder and for the error entry added when a download
        /// fails; both get the default thumbnail and an empty link.
        /// </summary>
        public RssFeedItem(string title, string link, string pubDate)
        {
            Title = title;
            Link = link;
            PubDate = pubDate;
            ThumbNail = DEFAULT_THUMBNAIL;
            Description = "";
            ProcessDate();
        }

        public void CorrectDescription()
        {
            Description = HttpUtility.HtmlDecode(Description);
            // Decoding first turns escaped markup into real tags, so the regex can strip them
            // afterwards.
            Description = Regex.Replace(Description, "<[^>]+?>", "").Trim();
        }

        public void CorrectTitle()
        {
            Title = HttpUtility.HtmlDecode(Title);
            Title = Regex.Replace(Title, "<[^>]+?>", "").Trim();
        }

        public void correctURL()
        {
            // A link read from the feed keeps its escaped "&amp;"; it is decoded to the address.
            Link = HttpUtility.HtmlDecode(Link);
            if (!Link.StartsWith("http://") && !Link.StartsWith("https://")) {
                Link = "http://sports.yahoo.com/soccer/" + Link;
            }
            Link = new Uri(Link).ToString();
        }

        // Used to correct words that aren't fully downloded
        public void CorrectItems()
        {
            // CDATA markers go first so they are not left behind in the text the later steps
            // clean.
            RemoveDataTags();
            CorrectDescription();
            CorrectTitle();
            ProcessDate();
            // This appends an ellipsis unless one is already there, so a second call changes
            // nothing.
            if ( !Title.EndsWith("...") )
                Title += "...";
            if (!Description.EndsWith("..."))
                Description += "...";
        }

        public void RemoveDataTags()
        {
            Description = Description.Replace("]]>", "");
            Description = Description.Replace("<![CDATA[", "");
            Title = Title.Replace("]]>", "");
            Title = Title.Replace("<![CDATA[", "");
        }

        private void ProcessDate()
        {
            // Cuts the date after the first four-digit year starting with 201: "Mon, 05 Mar 2012
            // 10:00 GMT" becomes "Mon, 05 Mar 2012". Dates without it stay unchanged.
            int i = PubDate.IndexOf("201");
            if (i != -1)
            {
                i += 4;
                PubDate = PubDate.Substring(0, i);
            }
        }

        public override String ToString()
        {
            return Title + Environment.NewLine + Link + Environment.NewLine + PubDate;
        }

        /// <summary>
        /// Returns the same item so the call can be used inline.
        /// </summary>
        public RssFeedItem InvalidateItem()
        {
            isValid = false; // make this item not valid
            // This returns the same item so ReadItem can stop early in a single return statement.
            return this; // give us ourself
        }
    }
}
