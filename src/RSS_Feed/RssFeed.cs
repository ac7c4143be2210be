using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace Soccer_News.RSS_Feed
{
    /* The file knows how to download and parse feed items (rss)
     */
    public class RssFeed
    {
        // The tags that we will be trying to extract. Only do this for tags that we don't have. if we have a tag, we add the <tag> and it will appear in our string list 
        private static string titleTag = "<title>";
        /// <summary>
        /// The closing tag is made by inserting "/" after "&lt;", so each of these must start with
        /// "&lt;".
        /// </summary>
        private static string descriptionTag = "<description>";
        private static string linkTag = "<link>";
        private static string thumbnailTag = "<uol:thumbnail>";
        private static string pubDateTag = "<pubDate>";

        private string FeedUrl; //The URL of a feed
        public List<RssFeedItem> FeedItems; //List of all feed items
        private WebClient webClient;// downloader

        /// <summary>
        /// Only the constructor sets this, to false.
        /// </summary>
        public bool feedDownloadComplete; // say that we are done downloading

        #region Constructors
        public RssFeed(string feedUrl)
        {
            // the url of the feed
            FeedUrl = feedUrl;
            // the list of the feeds
            FeedItems = new List<RssFeedItem>();
            //Let us know that the feed has started downloading
            feedDownloadComplete = false;
        }
        #endregion
        
        // Because we will be downloading later on, this method needs to take in an action. Callback()
        public void DownloadFeed(Action<IEnumerable<RssFeedItem>> onGetRssItemsCompleted = null, Action<Exception> onError = null,
            Action onFinally = null)
        {
            // Create our downloader
            webClient = new WebClient();
            //Create a method for whenever the download finishes
            webClient.OpenReadCompleted += (sender, e) =>
            {
                    try {
                        //Check for any error that occurred during the download
                        if (e.Error != null)
                        {
                            //if we have an error, show it
                            if (onError != null)
                            {
                                // This returns without parsing, but the finally block still runs,
                                // so onFinally is called on both error and success.
                                onError(e.Error);
                            }
                            return;
                        }

                        // Create a stream reader for the content; it closes the stream when done
                        using StreamReader reader = new StreamReader(e.Result);
                        //Read the entire result
                        string xml = reader.ReadToEnd();
                        // Now read that stream of data
                        ReadItems(xml);
                        //Send the rss feed items to the parent function : Allows code for functions to be thrown
                        if (onGetRssItemsCompleted != null)
                        {
                            // The whole list is passed, including items from any earlier download
                            // into this same object.
                            onGetRssItemsCompleted(FeedItems);
                        }


                    }
                    catch (Exception)
                    {
                        //Create an error item
                        RssFeedItem item = new RssFeedItem("Error downloading.", "", "Unable to download News Feed");
                        //Throw that item to the FeedItems
                        FeedItems.Add(item);
                        
                    }
                    finally
                    {
                        //When we are all done, send back the state of being done downloading
                        if (onFinally != null)
                        {
                            // This runs after success, an error result or a parsing exception
                            // alike.
                            onFinally();
                        }
                    }
            };

            //Start up the download
            webClient.OpenReadAsync(new Uri(FeedUrl));
        }

        // Used to read all RSSItems
        private void ReadItems(string xml)
        {
            //set ourself to the start of the xml document
            int startLocation = xml.IndexOf("<item");
            // While it doesn't equal the error tag -1, continue finding items just like a wormhole scanning machine
            while (startLocation != -1)
            {
                // retrieve our item
                RssFeedItem i = ReadItem(xml, startLocation);
                // make sure that the item wasn't marked as invalid 
                if (i.isValid)
                {
                    // Only items that passed the empty-tag checks in ReadItem get the ellipsis and
                    // the URL prefix.
                    i.CorrectItems();
                    i.correctURL();
                    FeedItems.Add(i);
                }
                // move to the next item location
                startLocation = xml.IndexOf("<item", startLocation + 4);
       
               
            }
        }
        // Find us a single item from the feed
        private RssFeedItem ReadItem(string xml, int location)
        {
            // We are going to store our information in this item
            RssFeedItem item = new RssFeedItem();


            // retrieve the title of our XML document
            item.Title = RetrieveTag(xml, location, titleTag);
            // if there was a corrupted tag, exit this item early.
            if (item.Title == "") return item.InvalidateItem(); // give the item to us if its not valid

            // The title, description and link must all be non-empty, or the item is dropped.
            item.Description = RetrieveTag(xml, location, descriptionTag);
            if (item.Description == "") return item.InvalidateItem();

            // An empty link would also break correctURL, so it is checked here.
            item.Link = RetrieveTag(xml, location, linkTag);
            if (item.Link == "") return item.InvalidateItem();
            //found very little about publish dates
            item.PubDate = RetrieveTag(xml, location, pubDateTag);

            // The thumbnail pattern is chosen by an exact match on the feed URL. Any other URL
            // gets the default picture.
            if ( FeedUrl == "http://www.goal.com/en-us/feeds/news?fmt=rss") {
                // This takes the text between url=" and the next quote, searching only within the
                // current item.
                item.ThumbNail = RetrieveTag(xml, location, "url=\"", "\""); // this is to retrieve the thumbnail
            } else if ( FeedUrl == "http://sports.yahoo.com/soccer/rss.xml") {
                // Uses the same url="..." pattern as above.
                item.ThumbNail = RetrieveTag(xml, location, "url=\"", "\"");
            } else if (FeedUrl == "http://z.about.com/6/g/worldsoccer/b/rss2.xml") {
                // need to change the tag because this url is messed up
                item.ThumbNail = RetrieveTag(xml, location, "src=&quot;", "&quot;");
            } else if (FeedUrl == "http://newsrss.bbc.co.uk/rss/sportonline_world_edition/football/rss.xml") {
                // Uses the same url="..." pattern as above.
                item.ThumbNail = RetrieveTag(xml, location, "url=\"", "\"");
            } else if (FeedUrl == "http://feeds.foxsports.com/feedout/rss/syndicatedContent?categoryId=2662&siteId=20028") {
                // Uses the same url="..." pattern as above.
                item.ThumbNail = RetrieveTag(xml, location, "url=\"", "\"");
            } else {
                // if the RSS feed has no picture, use this magical picture instead
                item.ThumbNail = RssFeedItem.DEFAULT_THUMBNAIL;
            }

            // An unmatched pattern returns "", so the default picture is used in that case too.
            if (item.ThumbNail.Equals("")) //just in case we find nothing
                item.ThumbNail = RssFeedItem.DEFAULT_THUMBNAIL;
   
            return item;

        }

        //Much overloading action. Used for stardard tags such as  <title> to </title>
        public string RetrieveTag(string xml, int location, string tag)
        {
            //find tag starting point
            int locationNameStart, locationNameEnd;

            // For example, "<title>" becomes "</title>".
            string newtag = tag.Insert(1, "/"); // add a "/" character to the new tag
            // The search starts at the item's "<item" position, and a tag found after the item's
            // "</item>" belongs to a later item, so it is not taken.
            locationNameStart = xml.IndexOf(tag, location);
            if (locationNameStart != -1 && locationNameStart < xml.IndexOf("</item>", location)) // if an error didn't occur 
            {
                // This moves past the opening tag. For example, "<title>" found at 100 puts the
                // content start at 107.
                locationNameStart += tag.Length;

                locationNameEnd = xml.IndexOf(newtag, locationNameStart); // checking the inferno for the / character
                if (locationNameEnd != -1)
                {

                    // With the content starting at 107 and "</title>" at 120, the substring has
                    // length 13 before trimming.
                    return xml.Substring(locationNameStart, locationNameEnd - locationNameStart).Trim();

                }
            }
            // An empty string means the tag or its closing tag was not found in the item. Callers
            // treat this as "not present".
            return "";


        }
        // Used for non-standard tages such as <description > .. </description>
        //This is a more generic version 
        public string RetrieveTag(string xml, int location, string startTag, string endTag)
        {
            // Matches are limited to the current item so a later item's picture is not taken.
            string itemEndTag = "</item>";

            int locationNameStart, locationNameEnd, ending;
            locationNameStart = xml.IndexOf(startTag, location);
            // If there is no "</item>" after the location, ending is -1, the comparison below
            // fails and "" is returned.
            ending = xml.IndexOf(itemEndTag, location);
            if (locationNameStart != -1) // if an error didn't occur 
            {

                if ( locationNameStart < ending) { //some items have unexpected tags. This prevents unwanted feed
                    locationNameStart += startTag.Length;

                    // The end marker is searched from just after the start marker, so a quote that
                    // is also the end marker is not matched by itself.
                    locationNameEnd = xml.IndexOf(endTag, locationNameStart); // checking the inferno for the / character
                    if (locationNameEnd != -1)
                    {

                        return xml.Substring(locationNameStart, locationNameEnd - locationNameStart).Trim();

                    }
                }
            }
            return "";


        }

    }
    
}
