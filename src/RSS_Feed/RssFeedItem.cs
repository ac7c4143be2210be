using System;
using System.Net;
using System.Text.RegularExpressions;

namespace Soccer_News.RSS_Feed
{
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
        public bool isValid { get; set; }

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
            Uri u = new Uri(Link);
            Link = u.ToString();
        }

        public void CorrectItems()
        {
            // CDATA markers go first so they are not left behind in the text the later steps
            // clean.
            RemoveDataTags();
            CorrectDescription();
            CorrectTitle();
            ProcessDate();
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
                PubDate = PubDate.Substring(0, i).ToString();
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
            isValid = false;
            return this;
        }
    }
}
