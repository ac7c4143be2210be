/*
 * End-to-end tests that start App on the emulated phone and check its pages through their named
 * elements. Start serves the local feeds, navigates the root frame to MainPage and waits until
 * RootVisual is set. Page always reads the frame's first child, so after each navigation it and
 * Find refer to the newly shown page. License and theme are static switches shared between tests,
 * so each test that sets one restores it in finally; Sites turns off parallel runs for the same
 * reason.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Emulation;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Tasks;
using Soccer_News.RSS_Feed;
using Xunit;

namespace Soccer_News.Tests;

// The jobs, through the app as the phone joins it: App, its frame, the pages and their views.
public class PhoneTests
{
    /// <summary>
    /// Each name is the suffix of a ListBox on MainPage, in the order the expected first titles are
    /// checked.
    /// </summary>
    static readonly string[] Lists = ["Soccer", "Goal", "USA", "Yahoo", "About", "ESPN", "BBC"];
    App app;

    PhoneApplicationPage Page => (PhoneApplicationPage)app.RootFrame.Children[0];
    T Find<T>(string name) => (T)Page.FindName(name);

    MainPage Start()
    {
        Sites.Serve();
        app = new App();
        app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        Assert.True(Phone.Run(() => app.RootVisual != null, 5));
        return (MainPage)Page;
    }

    /// <summary>
    /// A list shows the "Downloading News..." row until its feed arrives. Indexing the first row
    /// assumes every list has at least one item.
    /// </summary>
    bool Loaded(string list) =>
        ((List<RssFeedItem>)Find<ListBox>("ListBox" + list).ItemsSource)[0].Title != "Downloading News...";

    void OpenStory(string list = "Goal")
    {
        // Waits for all seven lists, not just the one tapped, so that its first row is a story
        // rather than the placeholder.
        Assert.True(Phone.Run(() => Lists.All(Loaded), 10));
        Phone.Tap(Find<ListBox>("ListBox" + list).Children[0]);
    }

    // Waits for the Browser page to show the story it was opened with.
    void ShowStory() =>
        Assert.True(Phone.Run(() => Page is Browser && Find<WebBrowser>("webBrowser").Source != null, 5));

    [Fact]
    public void StartShowsMainPageInTheTrial()
    {
        Start();
        Assert.Same(app.RootFrame, app.RootVisual);
        var ad = Find<AdControl>("adControl");
        Assert.Equal((Visibility.Visible, true), (ad.Visibility, ad.IsEnabled));
        Assert.Matches("^AD_UNIT_ID_([1-9]|10)$", ad.AdUnitId);
        Assert.False(Find<PivotItem>("SettingsPage").IsEnabled);
        Assert.StartsWith("Settings are not available in the trial", Find<TextBlock>("textBlockSettings").Text);
        // Tap returns false because the button sits inside the disabled Settings item.
        Assert.False(Phone.Tap(Find<RadioButton>("ExternalBrowser")));
    }

    [Fact]
    public void NewsListsFillFromTheirFeedsAndTheDotsClear()
    {
        Start();
        // The progress text is empty only after every download has finished.
        Assert.True(Phone.Run(() => Lists.All(Loaded) && Find<TextBlock>("myProgressBar").Text == "", 10));
        var titles = Lists.Select(l => ((List<RssFeedItem>)Find<ListBox>("ListBox" + l).ItemsSource).First().Title);
        Assert.Equal(["Chelsea & Arsenal share the points...", "Goal: Madrid win again...", "MLS season opens...",
            "Yahoo: Bayern through...", "About: the offside rule...", "ESPN: transfer talk...", "BBC: United win at Spurs..."], titles);
    }

    [Fact]
    public void ARowOpensItsStoryInTheBrowserPage()
    {
        Start();
        OpenStory("USA");
        ShowStory();
        // The story link opens with its query string intact.
        Assert.Equal("http://rssfeeds.usatoday.com/story/1?page=2&lang=en", Find<WebBrowser>("webBrowser").Source.ToString());
    }

    [Fact]
    public void TheBackPanelFollowsHistoryAndRotation()
    {
        Start();
        OpenStory();
        ShowStory();
        var panel = Find<StackPanel>("GoBackPanel");
        var browser = Find<WebBrowser>("webBrowser");
        // A second page gives the browser history, which makes the back panel appear.
        browser.Navigate(new Uri("http://www.goal.com/more"));
        Assert.True(Phone.Run(() => panel.Visibility == Visibility.Visible, 5));
        // In this orientation the panel sits at the top and pushes the browser down by 50.
        Assert.Equal((VerticalAlignment.Top, 50.0), (panel.VerticalAlignment, browser.Margin.Top));

        // Rotating moves the panel to the bottom, and rotating again brings it back to the top.
        Phone.Rotate(Page);
        Assert.Equal((VerticalAlignment.Bottom, Visibility.Visible), (panel.VerticalAlignment, panel.Visibility));
        Phone.Rotate(Page);
        Assert.Equal(VerticalAlignment.Top, panel.VerticalAlignment);

        // Going back reaches the first story, and with no history left the panel hides again.
        Phone.Tap(panel);
        Assert.True(Phone.Run(() => panel.Visibility == Visibility.Collapsed, 5));
        Assert.Equal("http://www.goal.com/en-us/news/1", browser.Source.ToString());
    }

    [Fact]
    public void TheFullVersionHasNoAdsAndItsSettingPicksTheBrowser()
    {
        LicenseInformation.Paid = true;
        // Cleared so the browser choice starts from its default, the internal browser.
        IsolatedStorageSettings.ApplicationSettings.Clear();
        try
        {
            Start();
            Assert.Equal(Visibility.Collapsed, Find<AdControl>("adControl").Visibility);
            Assert.Equal(new Thickness(0), Find<Pivot>("MainPivot").Margin);
            Assert.True(Find<RadioButton>("InternalBrowser").IsChecked);

            Phone.Tap(Find<RadioButton>("ExternalBrowser"));
            // The choice is stored as the string "True" under OpenExternal.
            Assert.Equal("True", IsolatedStorageSettings.ApplicationSettings["OpenExternal"]);
            OpenStory("BBC");
            // With the external choice the story goes to WebBrowserTask instead of the Browser
            // page.
            Assert.Equal("http://news.bbc.co.uk/sport1/hi/football/1.stm", WebBrowserTask.Opened);

            var first = Page;
            // Navigating again builds a new MainPage, which must read the saved choice back from
            // settings.
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            Assert.True(Phone.Run(() => Page != first, 5));
            Assert.True(Find<RadioButton>("ExternalBrowser").IsChecked);
            Phone.Tap(Find<RadioButton>("InternalBrowser"));
            Assert.Equal("False", IsolatedStorageSettings.ApplicationSettings["OpenExternal"]);
            OpenStory();
            ShowStory();
            // With no back panel showing, the browser's top margin is 10.
            Assert.Equal(new Thickness(0, 10, 0, 0), Find<WebBrowser>("webBrowser").Margin);
        }
        finally
        {
            // Restores the trial for the tests that follow.
            LicenseInformation.Paid = false;
        }
    }

    [Fact]
    public void TheLightThemeGivesTheLightBackground()
    {
        Phone.LightTheme = true;
        try
        {
            Start();
            var background = (ImageBrush)Find<Grid>("LayoutRoot").Background;
            // The light theme swaps the layout root's background image.
            Assert.Equal("PrivozoLightBackground.png", ((BitmapImage)background.ImageSource).UriSource.ToString());
        }
        finally
        {
            Phone.LightTheme = false;
        }
    }
}
