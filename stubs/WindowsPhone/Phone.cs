// Stand-in for the phone platform: the Windows Phone SDK's frame, pages, pivot, web browser, shell,
// tasks and marketplace, the ad SDK's AdControl, the phone's HttpUtility and isolated storage
// settings; last, the phone's own part (Phone) that the emulator and the tests drive.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; }
    }

    public class NavigationFailedEventArgs : EventArgs { }

    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public class NavigationService
    {
        readonly PhoneApplicationFrame frame;
        internal NavigationService(PhoneApplicationFrame frame) { this.frame = frame; }
        public bool Navigate(Uri source) => frame.Navigate(source);
    }
}

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { PortraitUp, LandscapeLeft }
    public class OrientationChangedEventArgs : EventArgs { }
    public class NavigatingEventArgs : EventArgs { }

    public class PhoneApplicationPage : FrameworkElement
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; } = new NavigationContext();
        public PageOrientation Orientation { get; private set; }
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        internal void Rotate()
        {
            Orientation = Orientation == PageOrientation.PortraitUp ? PageOrientation.LandscapeLeft : PageOrientation.PortraitUp;
            OrientationChanged?.Invoke(this, new OrientationChangedEventArgs());
        }
    }

    // Shows one page at a time, found by the x:Class of the view "/Page.xaml" in the app's
    // assembly, and keeps the pages left behind for Back.
    public class PhoneApplicationFrame : FrameworkElement
    {
        readonly Stack<(PhoneApplicationPage, Uri)> backStack = new Stack<(PhoneApplicationPage, Uri)>();
        (PhoneApplicationPage Page, Uri Uri) current;

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;
        public bool CanGoBack => backStack.Count > 0;

        public bool Navigate(Uri source)
        {
            SynchronizationContext.Current.Post(_ => Open(source), null);
            return true;
        }

        public void GoBack() => Show(backStack.Pop());

        void Open(Uri source)
        {
            var parts = source.OriginalString.Split('?', 2);
            var app = Application.Current.GetType().Assembly;
            using var view = app.GetManifestResourceStream(parts[0].TrimStart('/'));
            if (view == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return;
            }
            var type = app.GetType(XElement.Load(view).Attribute(XamlReader.X + "Class").Value);
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            foreach (var pair in parts.Length > 1 ? parts[1].Split('&') : new string[0])
            {
                var keyValue = pair.Split('=', 2);
                page.NavigationContext.QueryString[keyValue[0]] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : "";
            }
            page.NavigationService = new NavigationService(this);
            if (current.Page != null)
                backStack.Push(current);
            Show((page, source));
        }

        void Show((PhoneApplicationPage Page, Uri Uri) shown)
        {
            current = shown;
            Children.Clear();
            Children.Add(shown.Page);
            shown.Page.Parent = this;
            Navigated?.Invoke(this, new NavigationEventArgs(shown.Uri));
            shown.Page.RaiseLoaded();
        }
    }

    public class Pivot : Control
    {
        public string Title { get; set; }
    }

    public class PivotItem : Control
    {
        public string Header { get; set; }
    }

    // Stand-in for the phone's web renderer: it renders nothing, but reports each navigation as
    // the real one does.
    public class WebBrowser : Control
    {
        public Uri Source { get; private set; }
        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationEventArgs> LoadCompleted;

        public void Navigate(Uri uri)
        {
            var ui = SynchronizationContext.Current;
            ui.Post(_ => Navigating?.Invoke(this, new NavigatingEventArgs()), null);
            ui.Post(_ =>
            {
                Source = uri;
                Navigated?.Invoke(this, new NavigationEventArgs(uri));
            }, null);
            // The page takes a moment to load.
            Task.Delay(500).ContinueWith(_ => ui.Post(__ => LoadCompleted?.Invoke(this, new NavigationEventArgs(uri)), null));
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }
    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());
        internal void RaiseClosing() => Closing?.Invoke(this, new ClosingEventArgs());
    }
}

namespace Microsoft.Phone.Tasks
{
    // Stand-in for the phone's own web browser: it says which address it opened.
    public class WebBrowserTask
    {
        internal static string Opened;
        public string URL { get; set; }

        public void Show()
        {
            Opened = URL;
            Console.WriteLine("[the phone's web browser opens " + URL + "]");
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    // Stand-in for the marketplace's licence: the app is a trial; only a test's own call makes it
    // paid.
    public class LicenseInformation
    {
        internal static bool Paid;
        public bool IsTrial() => !Paid;
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    // Stand-in for the ad service's banner: it holds its ad unit and shows no ad.
    public class AdControl : Control
    {
        public static bool TestMode { get; set; }
        public string AdUnitId { get; set; }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string HtmlDecode(string html) => WebUtility.HtmlDecode(html);
    }
}

namespace System.IO.IsolatedStorage
{
    // The app's settings; the stand-in keeps them for as long as the process runs.
    public class IsolatedStorageSettings : Dictionary<string, object>
    {
        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        public bool TryGetValue<T>(string key, out T value)
        {
            var found = base.TryGetValue(key, out object stored) && stored is T;
            value = found ? (T)stored : default;
            return found;
        }
    }
}

namespace Microsoft.Phone.Emulation
{
    // The phone's own part around the app, for stubs/Emulator and the tests: the UI thread, the
    // theme, the app's lifetime, touches and rotation.
    public static class Phone
    {
        static Dispatcher ui;

        public static bool LightTheme { get; set; }

        // Makes the calling thread the UI thread.
        public static void Start()
        {
            ui = new Dispatcher();
            SynchronizationContext.SetSynchronizationContext(ui);
        }

        public static void Post(Action work) => ui.Post(_ => work(), null);

        // Runs the UI thread until done() holds or the seconds are up; idle runs when it has nothing
        // to do.
        public static bool Run(Func<bool> done, double seconds, Action idle = null) =>
            ui.Run(done, TimeSpan.FromSeconds(seconds), idle);

        public static void Launching(Application app)
        {
            foreach (var service in app.ApplicationLifetimeObjects)
                (service as PhoneApplicationService)?.RaiseLaunching();
        }

        public static void Closing(Application app)
        {
            foreach (var service in app.ApplicationLifetimeObjects)
                (service as PhoneApplicationService)?.RaiseClosing();
        }

        public static bool CanTouch(FrameworkElement element) =>
            element is RadioButton || element.Parent is ListBox || element.HasMouseUp;

        // A finger on the element: false where a disabled control holds it or nothing answers.
        public static bool Tap(FrameworkElement element)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e is Control control && !control.IsEnabled)
                    return false;
            if (element is RadioButton radio)
                radio.IsChecked = true;
            else if (element.Parent is ListBox list)
                list.SelectedItem = element.DataContext;
            else if (element.HasMouseUp)
                element.RaiseMouseUp();
            else
                return false;
            return true;
        }

        public static void Rotate(PhoneApplicationPage page) => page.Rotate();
    }
}
