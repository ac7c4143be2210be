/*
 * Shows a news link inside an embedded web browser, with an ad banner and extra bottom space in
 * the trial version. On load the page reads the "url" query value and navigates to it. Navigating
 * starts a quarter-second dot animation that LoadCompleted stops. Each Navigated event pushes the
 * address onto a BrowserHistory and lays out the back panel again, as orientation changes also do.
 * A static flag shared by all instances guards the constructor and the Loaded handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Advertising.Mobile.UI;


namespace Soccer_News
{
    public partial class Browser : PhoneApplicationPage
    {
        /// <summary>
        /// Ticks every quarter second while a page loads, driving AnimateProgressBar.
        /// </summary>
        DispatcherTimer timer;
        BrowserHistory history;
        bool isFirstPage;
        /// <summary>
        /// Bottom margin kept below the browser for the ad: 80 in the trial version, 0 otherwise.
        /// SetUpBackButton reuses it in every layout it sets.
        /// </summary>
        double adThickness;
        private Uri uri;




        /// <summary>
        /// Static, so it is shared by every Browser instance. The constructor and the Loaded
        /// handler set it while they work and clear it afterward, and they skip all their work if
        /// it is already set.
        /// </summary>
        public static bool navigationLock = false;
        public Browser()
        {
            if (!navigationLock)
            {
                navigationLock = true;
                InitializeComponent();
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(.25);
                adControl.AdUnitId = AdUnitClass.GetAnAddUnit();

                timer.Tick += new EventHandler(AnimateProgressBar);

                // Replaces the static license that MainPage also assigns; SetUpBackButton reads it
                // in landscape.
                MainPage.license = new LicenseInformation();
                if (MainPage.license.IsTrial())
                {
                    adControl.IsEnabled = true;
                    adControl.Visibility = Visibility.Visible;
                    AdControl.TestMode = false;
                    adThickness = 80;
                }
                else
                {
                    // Without an ad, only a small top gap is kept around the browser.
                    webBrowser.Margin = new Thickness(0, 10, 0, 0);
                    adThickness = 0;
                }
                navigationLock = false;
                isFirstPage = true;
                history = new BrowserHistory();
            }
        }
        public void AnimateProgressBar(object sender, EventArgs events)
        {
            // Each tick adds two characters. Starting from empty, the 49th tick reaches length 98,
            // which exceeds 97 and resets the text to one dot, so the cycle repeats about every
            // twelve seconds.
            myProgressBar.Text += ". ";
            if (myProgressBar.Text.Length > 97)
            {
                myProgressBar.Text = ". ";
            }
        }

        

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!navigationLock)
            {
                navigationLock = true;
                string place = NavigationContext.QueryString["url"];
                // An empty value leaves the browser blank, but the lock is still released before
                // returning.
                if (string.IsNullOrEmpty(place))
                {
                    navigationLock = false;
                    return;
                }
                uri = new Uri(place);
                webBrowser.Navigate(uri);
                navigationLock = false;
            }
        }

        private void webBrowser_Navigating(object sender, Microsoft.Phone.Controls.NavigatingEventArgs e)
        {
            // Clearing the text restarts the animation from empty for each new page.
            timer.Start();
            myProgressBar.Text = "";
        }

        private void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            myProgressBar.Text = "";
            timer.Stop();
        }
        private void SetUpBackButton()
        {
            // In portrait the panel sits at the top, and the browser is pushed down to 50 whenever
            // there is a page to go back to. In landscape the panel sits at the bottom and is
            // shown only in the trial version with history, while the browser margin stays the
            // same either way.
            if(Orientation == PageOrientation.PortraitUp)
            {
                GoBackPanel.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                GoBackPanel.Margin = new Thickness(0, 10, 0, 0);
                if (history.CanGoBack())
                {
                    GoBackPanel.Visibility = Visibility.Visible;
                    webBrowser.Margin = new Thickness(0, 50, 0, adThickness);
                }
                else
                {
                    GoBackPanel.Visibility = Visibility.Collapsed;
                    webBrowser.Margin = new Thickness(0, 10, 0, adThickness);
                }
            }
            else
            {
                GoBackPanel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                GoBackPanel.Margin =new Thickness(0, 0, 0, 0);
                if (history.CanGoBack() && MainPage.license.IsTrial() )
                {
                    GoBackPanel.Visibility = Visibility.Visible;
                    webBrowser.Margin = new Thickness(0, 10, 0, adThickness);
                }
                else
                {
                    GoBackPanel.Visibility = Visibility.Collapsed;
                    webBrowser.Margin = new Thickness(0, 10, 0, adThickness);
                }
                
            }
        }
        private void GoBackPanel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The first pop drops the current page and the second returns the previous one.
            // Navigated then pushes that page again, so with history A, B, C the stack becomes A,
            // and then A, B once B loads.
            history.GoBack();
            webBrowser.Navigate(new Uri(history.GoBack()));
        }

        private void PhoneApplicationPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            SetUpBackButton();
        }

        private void webBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            // Every finished navigation is recorded, including ones this page started itself,
            // before the back panel is placed again.
            history.NewPageVistited(e.Uri.ToString());
            SetUpBackButton();
        }





    }
}
