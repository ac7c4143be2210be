/*
 * Main page with a pivot of seven soccer news feeds, each shown in its own list box. Each pivot
 * item's Loaded handler shows a shared placeholder, creates its RssFeed and passes a callback that
 * binds the downloaded items and raises a progress count, which a timer draws as dots. Picking an
 * item opens its link either in the phone's browser task or in the Browser page, depending on an
 * "OpenExternal" setting. The trial version shows ads and disables the settings pivot, so there
 * links always stay in the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Soccer_News.RSS_Feed;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Marketplace;
using Microsoft.Advertising.Mobile.UI;


namespace Soccer_News
{
    public partial class MainPage : PhoneApplicationPage
    {
        //--------------------------------Member Objects----------------------//
        private RssFeed About;
        /// <summary>
        /// One feed object per list, each created when its pivot item loads.
        /// </summary>
        private RssFeed Goal, Soccer, USA, Yahoo, ESPN, BBC;
        /// <summary>
        /// Shared by all seven selection handlers; it holds whichever item was picked last.
        /// </summary>
        private RssFeedItem selectedItem;
        /// <summary>
        /// One placeholder item in one list instance, given to every list box until that box's own
        /// feed arrives.
        /// </summary>
        List<RssFeedItem> LoadingList;
        DispatcherTimer timer;
        /// <summary>
        /// Progress toward the 100 that ends the dot animation. Loading the page adds the first 34,
        /// and each finished feed adds 34 more.
        /// </summary>
        int percentComplete;
        private WebBrowserTask WebTask;

        /// <summary>
        /// Static so Browser can read it; both pages assign it a new LicenseInformation.
        /// </summary>
        public static Microsoft.Phone.Marketplace.LicenseInformation license;

        /// <summary>
        /// Read by every selection handler to choose between WebBrowserTask and Browser.xaml. It is
        /// always false in the trial version.
        /// </summary>
        bool openLinksInExternalBrowser;

        // Constructor
        public MainPage()
        {
            InitializeComponent();
            LoadingList = new List<RssFeedItem>();
            LoadingList.Add(new RssFeedItem("Downloading News...", "", "..."));

            license = new LicenseInformation();
            
            
            adControl.AdUnitId = AdUnitClass.GetAnAddUnit();

            // In the trial version the ad is shown, links stay in the app and the settings pivot
            // is disabled, with a message in its place.
            if (license.IsTrial())
            {
                AdControl.TestMode = false;
                adControl.Visibility = Visibility.Visible;
                adControl.IsEnabled = true;
                openLinksInExternalBrowser = false;
                SettingsPage.IsEnabled = false;
                textBlockSettings.Text = "Settings are not available in the trial version.  Please purchase the full version" +
                                          " to access the settings." + Environment.NewLine + Environment.NewLine +
                                          "The full version will also remove the ads from this application.";
            }
            else
            {
                // With no ad in the full version, the pivot's margin is dropped to zero.
                MainPivot.Margin = new Thickness(0);
                
                string s;
                // Only the exact string "True" turns external links on. Any other stored value, or
                // none at all, keeps links in the app.
                if (AppSettings.TryGetSetting<string>("OpenExternal", out s))
                {
                    if(s.Equals("True"))
                        openLinksInExternalBrowser = true;
                    else
                        openLinksInExternalBrowser = false;
               
                }
                else
                {
                    openLinksInExternalBrowser = false;
                }
            }
            // The timer and progress count are set up in Loaded rather than here.
            Loaded += new RoutedEventHandler(MainPage_Loaded);
            WebTask = new WebBrowserTask();
            
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer is made on each Loaded, while the feed callbacks only change
            // percentComplete and so do not depend on it.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(.25);
            timer.Tick += new EventHandler(AnimateProgressBar);
            percentComplete = 0;
            timer.Start();
            // This first 34 lets the dots begin before any feed has finished.
            AddPercentComplete();
            // Opaque white is the light theme's background color, so the light background image is
            // used only under that theme.
            if (((Color)Application.Current.Resources["PhoneBackgroundColor"]).Equals(Color.FromArgb(255, 255, 255, 255)))
            { LayoutRoot.Background = new ImageBrush() { ImageSource = new System.Windows.Media.Imaging.BitmapImage
        (new System.Uri("PrivozoLightBackground.png", UriKind.Relative)) }; }



        }



        public void AnimateProgressBar(object sender, EventArgs events)
        {
            // Dots are added only while the text is shorter than the count, so at 34 the text
            // stops at 34 characters after 17 ticks and waits. Once two feeds have finished, the
            // count is 102 and the next tick clears the text and stops the timer.
            if (percentComplete > myProgressBar.Text.Length)
                myProgressBar.Text += ". ";
            if (percentComplete > 100)
            {
                myProgressBar.Text = "";
                timer.Stop();
            }
        }

        public void AddPercentComplete()
        {
            // 34 is chosen so three increments (102) cross 100; with seven feeds the count keeps
            // climbing past that harmlessly.
            percentComplete += 34;
        }




        /// <summary>
        /// Each time this pivot item loads, a new RssFeed is created and downloaded, with
        /// LoadSoccerList as the callback.
        /// </summary>
        private void SoccerLoaded(object sender, RoutedEventArgs e)
        {
            ListBoxSoccer.ItemsSource = LoadingList;
                Soccer = new RssFeed(@"http://news.feedzilla.com/en_us/headlines/sports/football-world-soccer.rss");
                Soccer.DownloadFeed(null,null, LoadSoccerList);            

        }

       

        public void LoadSoccerList()
        {
            // Swaps the placeholder for the downloaded items and advances the progress count.
            ListBoxSoccer.ItemsSource = Soccer.FeedItems;
            AddPercentComplete();
        }
        private void SoccerListSelected(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, so nothing is opened then.
            selectedItem = (RssFeedItem)ListBoxSoccer.SelectedItem;
            if (selectedItem != null)
            {
                if (openLinksInExternalBrowser)
                {
                    // The external path hands the raw link to the phone's browser task, which
                    // leaves the app.
                    WebTask.URL = selectedItem.Link;
                    WebTask.Show();
                }
                else
                {
                    // The link is escaped into the query, so its own query and fragment stay whole;
                    // Browser reads it back from the "url" key.
                    NavigationService.Navigate(new Uri("/Browser.xaml?url=" + Uri.EscapeDataString(selectedItem.Link), UriKind.Relative));
                }
            }

        }


        private void GoalLoaded(object sender, RoutedEventArgs e)
        {
            ListBoxGoal.ItemsSource = LoadingList;
            // Same pattern as the Soccer list: placeholder, new feed, then LoadGoalList as the
            // callback.
            Goal = new RssFeed(@"http://www.goal.com/en-us/feeds/news?fmt=rss");
            Goal.DownloadFeed(null, null,  LoadGoalList);
            
        }


        public void LoadGoalList()
        {
            ListBoxGoal.ItemsSource = Goal.FeedItems;
            AddPercentComplete();
        }
        private void GoalListSelected(object sender, SelectionChangedEventArgs e)
        {
            // Same selection logic as the Soccer list, applied to the Goal list.
            selectedItem = (RssFeedItem)ListBoxGoal.SelectedItem;
            if (selectedItem != null)
            {
                if (openLinksInExternalBrowser)
                {
                    WebTask.URL = selectedItem.Link;
                    WebTask.Show();
                }
                else
                {
                    NavigationService.Navigate(new Uri("/Browser.xaml?url=" + Uri.EscapeDataString(selectedItem.Link), UriKind.Relative));
                }
            }

        }


        private void USALoaded(object sender, RoutedEventArgs e)
        {
            ListBoxUSA.ItemsSource = LoadingList;
            // Shows the placeholder, then binds USA.FeedItems through LoadUSAList.
            USA = new RssFeed(@"http://rssfeeds.usatoday.com/UsatodaycomSoccer-TopStories");
            USA.DownloadFeed(null, null, LoadUSAList);
        }


        public void LoadUSAList()
        {
            ListBoxUSA.ItemsSource = USA.FeedItems;
            AddPercentComplete();
        }
        private void USAListSelected(object sender, SelectionChangedEventArgs e)
        {
            // Same selection logic, applied to the USA list.
            selectedItem = (RssFeedItem)ListBoxUSA.SelectedItem;
            if (selectedItem != null)
            {
                if (openLinksInExternalBrowser)
                {
                    WebTask.URL = selectedItem.Link;
                    WebTask.Show();
                }
                else
                {
                    NavigationService.Navigate(new Uri("/Browser.xaml?url=" + Uri.EscapeDataString(selectedItem.Link), UriKind.Relative));
                }
            }

        }



        private void YahooLoaded(object sender, RoutedEventArgs e)
        {
            ListBoxYahoo.ItemsSource = LoadingList;
            // Shows the placeholder, then binds Yahoo.FeedItems through LoadYahooList.
            Yahoo = new RssFeed(@"http://sports.yahoo.com/soccer/rss.xml");
            Yahoo.DownloadFeed(null, null, LoadYahooList);
        }


        public void LoadYahooList()
        {
            ListBoxYahoo.ItemsSource = Yahoo.FeedItems;
            AddPercentComplete();
        }
        private void YahooListSelected(object sender, SelectionChangedEventArgs e)
        {
            // Same selection logic, applied to the Yahoo list.
            selectedItem = (RssFeedItem)ListBoxYahoo.SelectedItem;
            if (selectedItem != null)
            {
                if (openLinksInExternalBrowser)
                {
                    WebTask.URL = selectedItem.Link;
                    WebTask.Show();
                }
                else
                {
                    NavigationService.Navigate(new Uri("/Browser.xaml?url=" + Uri.EscapeDataString(selectedItem.Link), UriKind.Relative));
                }
            }

        }


        private void AboutLoaded(object sender, RoutedEventArgs e)
        {
            ListBoxAbout.ItemsSource = LoadingList;
            // Shows the placeholder, then binds About.FeedItems through LoadAboutList.
            About = new RssFeed(@"http://z.about.com/6/g/worldsoccer/b/rss2.xml");
            About.DownloadFeed(null, null,LoadAboutList);
            
        }


        public void LoadAboutList()
        {
            ListBoxAbout.ItemsSource = About.FeedItems;
            AddPercentComplete();
        }
        private void AboutListSelected(object sender, SelectionChangedEventArgs e)
        {
            // Same selection logic, applied to the About list.
            selectedItem = (RssFeedItem)ListBoxAbout.SelectedItem;
            if (selectedItem != null)
            {
                if (openLinksInExternalBrowser)
                {
                    WebTask.URL = selectedItem.Link;
                    WebTask.Show();
                }
                else
                {
                    NavigationService.Navigate(new Uri("/Browser.xaml?url=" + Uri.EscapeDataString(selectedItem.Link), UriKind.Relative));
                }
            }

        }


        private void ESPNLoaded(object sender, RoutedEventArgs e)
        {
            ListBoxESPN.ItemsSource = LoadingList;
            // Shows the placeholder, then binds ESPN.FeedItems through LoadESPNList.
            ESPN = new RssFeed(@"http://soccernet.espn.go.com/rss/news");
            ESPN.DownloadFeed(null, null, LoadESPNList);
        }


        public void LoadESPNList()
        {
            ListBoxESPN.ItemsSource = ESPN.FeedItems;
            AddPercentComplete();
        }
        private void ESPNListSelected(object sender, SelectionChangedEventArgs e)
        {
            // Same selection logic, applied to the ESPN list.
            selectedItem = (RssFeedItem)ListBoxESPN.SelectedItem;
            if (selectedItem != null)
            {
                if (openLinksInExternalBrowser)
                {
                    WebTask.URL = selectedItem.Link;
                    WebTask.Show();
                }
                else
                {
                    NavigationService.Navigate(new Uri("/Browser.xaml?url=" + Uri.EscapeDataString(selectedItem.Link), UriKind.Relative));
                }
            }

        }

        private void BBCLoaded(object sender, RoutedEventArgs e)
        {
            ListBoxBBC.ItemsSource = LoadingList;
            // Shows the placeholder, then binds BBC.FeedItems through LoadBBCList.
            BBC = new RssFeed(@"http://newsrss.bbc.co.uk/rss/sportonline_world_edition/football/rss.xml");
            BBC.DownloadFeed(null, null, LoadBBCList);
        }


        public void LoadBBCList()
        {
            ListBoxBBC.ItemsSource = BBC.FeedItems;
            AddPercentComplete();
        }
        private void BBCListSelected(object sender, SelectionChangedEventArgs e)
        {
            // Same selection logic, applied to the BBC list.
            selectedItem = (RssFeedItem)ListBoxBBC.SelectedItem;
            if (selectedItem != null)
            {
                if (openLinksInExternalBrowser)
                {
                    WebTask.URL = selectedItem.Link;
                    WebTask.Show();
                }
                else
                {
                    NavigationService.Navigate(new Uri("/Browser.xaml?url=" + Uri.EscapeDataString(selectedItem.Link), UriKind.Relative));
                }
            }

        }

        /// <summary>
        /// For a tapped TextBlock, the string form of its DataContext is used as the address, with
        /// the same external-or-internal choice as the list handlers.
        /// </summary>
        private void TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (openLinksInExternalBrowser)
            {
                WebTask.URL = ((TextBlock)sender).DataContext.ToString();
                WebTask.Show();
            }
            else
            {
                // The address is escaped the same way as in the list handlers, so Browser reads it
                // back from the "url" key.
                NavigationService.Navigate(new Uri("/Browser.xaml?url=" + Uri.EscapeDataString(((TextBlock)sender).DataContext.ToString()), UriKind.Relative));
            }
        }

        /// <summary>
        /// Setting IsChecked raises the matching Checked handler, which writes the same value back
        /// to the setting and sets the field. With no stored value, the internal browser is chosen,
        /// which stores "False".
        /// </summary>
        private void SettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            string s;
                
                if (AppSettings.TryGetSetting<string>("OpenExternal", out s))
                {
                    if (s.Equals("True"))
                        ExternalBrowser.IsChecked = true;
                    else
                        InternalBrowser.IsChecked = true;
                }
                else
                {
                    InternalBrowser.IsChecked = true;
                }         
        }

        private void InternalBrowser_Checked(object sender, RoutedEventArgs e)
        {
            // Stored as the string that the constructor and SettingsPage_Loaded compare against,
            // and applied to this page at once.
            AppSettings.StoreSetting("OpenExternal", "False");
            openLinksInExternalBrowser = false;
        }

        private void ExternalBrowser_Checked(object sender, RoutedEventArgs e)
        {
            // Only this exact "True" makes later page loads open links externally.
            AppSettings.StoreSetting("OpenExternal", "True");
            openLinksInExternalBrowser = true;
        }






    }
}
