/*
 * Tests of feed parsing and two helper classes, run against news sites served on this machine.
 * Each test gets its items through Download, which points downloads at a folder of feeds, starts
 * an RssFeed download and runs the phone loop until the completion callback fires. The error
 * callback writes to the shared error field, which xUnit gives a fresh null value for each test,
 * because it makes a new instance per test.
 */
using Microsoft.Phone.Emulation;
using Soccer_News.RSS_Feed;
using Xunit;

namespace Soccer_News.Tests;

public class FeedTests
{
    const string Feedzilla = "http://news.feedzilla.com/en_us/headlines/sports/football-world-soccer.rss";
    const string Goal = "http://www.goal.com/en-us/feeds/news?fmt=rss";
    const string Yahoo = "http://sports.yahoo.com/soccer/rss.xml";
    const string About = "http://z.about.com/6/g/worldsoccer/b/rss2.xml";
    const string BBC = "http://newsrss.bbc.co.uk/rss/sportonline_world_edition/football/rss.xml";

    /// <summary>
    /// Set only by the error callback and never cleared, so it keeps the first failure's
    /// successors' last value across several downloads in one test.
    /// </summary>
    Exception error;

    List<RssFeedItem> Download(string url, string folder = null)
    {
        Sites.Serve(folder);
        var feed = new RssFeed(url);
        var done = false;
        feed.DownloadFeed(null, e => error = e, () => done = true);
        // Fails the test if the completion callback has not set done within the limit of 10 passed
        // to Phone.Run.
        Assert.True(Phone.Run(() => done, 10));
        return feed.FeedItems;
    }

    [Fact]
    public void ItemsAreCleanedGivenTheEllipsisAndTheirDateCut()
    {
        // The expected values pin the ellipsis added to titles and descriptions and the
        // publication date cut to day, month and year.
        var item = Download(Feedzilla)[0];
        Assert.Equal("Chelsea & Arsenal share the points...", item.Title);
        Assert.Equal("A late goal levels the London derby....", item.Description);
        Assert.Equal("Mon, 05 Mar 2012", item.PubDate);
        Assert.Equal("Real Madrid beat Sevilla 3-0....", Download(Goal)[0].Description);
    }

    [Fact]
    public void ItemsWithoutTitleOrDescriptionAreDroppedAndRelativeLinksGoToYahoo()
    {
        var items = Download(Yahoo);
        // The Yahoo feed's items lacking a title or description are absent, which leaves these
        // two.
        Assert.Equal(["Yahoo: Bayern through...", "Yahoo: Juve unbeaten..."], items.Select(i => i.Title));
        // A relative link in the feed comes back resolved against sports.yahoo.com.
        Assert.Equal("http://sports.yahoo.com/soccer/news/bayern-through", items[0].Link);
    }

    [Fact]
    public void EachFeedHasItsThumbnailPattern()
    {
        Assert.Equal("http://www.goal.com/images/1.jpg", Download(Goal)[0].ThumbNail);
        // An item with no image of its feed's pattern falls back to /NoImage.png, as Feedzilla's
        // first item does.
        Assert.Equal("/NoImage.png", Download(Goal)[1].ThumbNail);
        Assert.Equal("http://l.yimg.com/soccer/1.jpg", Download(Yahoo)[0].ThumbNail);
        Assert.Equal("http://z.about.com/d/worldsoccer/1.jpg", Download(About)[0].ThumbNail);
        Assert.Equal("http://news.bbcimg.co.uk/media/images/1.jpg", Download(BBC)[0].ThumbNail);
        Assert.Equal("/NoImage.png", Download(Feedzilla)[0].ThumbNail);
    }

    [Fact]
    public void AnUnreadableItemGivesTheErrorItemAndAnHttpErrorNoItems()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // Feed files are named after the host, so this folder answers only Feedzilla. The second
        // item's link has a space in its host, which makes that item unreadable.
        File.WriteAllText(Path.Combine(folder, "news.feedzilla.com.xml"),
            "<item><title>Good</title><description>Read</description><link>http://a.com/1</link></item>" +
            "<item><title>Bad</title><description>Unreadable</description><link>http://bad host/</link></item>");
        var items = Download(Feedzilla, folder);
        // The bad item becomes an "Error downloading." placeholder rather than failing the feed,
        // so error stays null.
        Assert.Equal(["Good...", "Error downloading."], items.Select(i => i.Title));
        Assert.Equal(("", "/NoImage.png"), (items[1].Link, items[1].ThumbNail));
        Assert.Null(error);

        // Goal's host has no file in the folder, so the request fails, error is set and no items
        // come back.
        Assert.Empty(Download(Goal, folder));
        Assert.NotNull(error);
    }

    [Fact]
    public void AdUnitsComeFromTheList()
    {
        // Initialize runs before GetAnAddUnit asks for a unit.
        AdUnitClass.Initialize();
        Assert.Matches("^AD_UNIT_ID_([1-9]|10)$", AdUnitClass.GetAnAddUnit());
    }

    [Fact]
    public void BrowserHistoryGoesBackInOrder()
    {
        var history = new BrowserHistory();
        history.NewPageVistited("http://a.com/");
        Assert.False(history.CanGoBack());
        history.NewPageVistited("http://b.com/");
        Assert.True(history.CanGoBack());
        Assert.Equal("http://b.com/", history.GoBack());
        // GoBack returns the most recent page first, here b and then a.
        Assert.Equal("http://a.com/", history.GoBack());
    }
}
