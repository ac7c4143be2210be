// Stand-in for the phone: it starts the app as the phone does, prints the shown page's screen as
// text with a number before each part a finger can touch, and reads typed touches:
// tap N, rotate, back, open URL, wait SECONDS, show. Option --light starts it in the light theme.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Emulation;
using Soccer_News;

static class Emulator
{
    static readonly List<FrameworkElement> touchable = [];
    static readonly SemaphoreSlim shown = new(0);
    static App app;
    static bool ended, changed = true;

    static void Main(string[] args)
    {
        Phone.LightTheme = args.Contains("--light");
        Phone.Start();
        app = new App();
        Phone.Launching(app);
        var manifest = XElement.Load(typeof(App).Assembly.GetManifestResourceStream("WMAppManifest.xml"));
        var start = manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
        app.RootFrame.Navigate(new Uri("/" + start, UriKind.Relative));
        new Thread(ReadTouches) { IsBackground = true }.Start();
        Phone.Run(() => ended, 1e6, () => { if (changed) Show(); });
        Phone.Closing(app);
    }

    static void ReadTouches()
    {
        // Each touch waits for the screen that the one before it led to.
        for (string line; shown.Wait(-1) && (line = Console.ReadLine()) != null;)
        {
            var words = line.Trim().Split(' ', 2);
            if (words[0] == "wait")
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1])));
            Phone.Post(() => Touch(words));
        }
        Phone.Post(() => ended = true);
    }

    static void Touch(string[] words)
    {
        Console.WriteLine("> " + string.Join(" ", words));
        var page = (PhoneApplicationPage)app.RootFrame.Children[0];
        switch (words[0])
        {
            case "tap" when int.TryParse(words[^1], out var n) && n >= 1 && n <= touchable.Count:
                if (!Phone.Tap(touchable[n - 1]))
                    Console.WriteLine("(nothing answers)");
                break;
            case "rotate":
                Phone.Rotate(page);
                break;
            case "back" when app.RootFrame.CanGoBack:
                app.RootFrame.GoBack();
                break;
            case "back":
                ended = true;
                break;
            case "open" when page.Children[0].Children.OfType<WebBrowser>().FirstOrDefault() is { } browser:
                browser.Navigate(new Uri(words[^1]));
                break;
            case "wait" or "show":
                break;
            default:
                Console.WriteLine("(unknown touch: tap N, rotate, back, open URL, wait SECONDS, show)");
                break;
        }
        changed = true;
    }

    static void Show()
    {
        changed = false;
        touchable.Clear();
        Console.WriteLine("=================================");
        if (app.RootVisual is FrameworkElement root)
            Print(root.Children[0], "");
        else
            Console.WriteLine("(splash screen)");
        shown.Release();
    }

    static void Print(FrameworkElement element, string indent)
    {
        if (element.Visibility == Visibility.Collapsed)
            return;
        var text = element switch
        {
            PhoneApplicationPage page => $"[{page.GetType().Name}, {page.Orientation}]",
            TextBlock block => block.Text,
            Image image => $"[picture {(image.Source as BitmapImage)?.UriSource}]",
            RadioButton radio => (radio.IsChecked == true ? "(o) " : "( ) ") + radio.Content,
            Pivot pivot => pivot.Title,
            PivotItem item => $"-- {item.Header} --",
            AdControl ad => $"[ad {ad.AdUnitId}]",
            WebBrowser browser => $"[web page {browser.Source}]",
            Panel { Background: ImageBrush brush } => $"[background {(brush.ImageSource as BitmapImage)?.UriSource}]",
            _ => null,
        };
        if (Phone.CanTouch(element))
        {
            touchable.Add(element);
            text = $"{touchable.Count}) {text}";
        }
        if (string.IsNullOrEmpty(text))
            text = null;
        else if (element.Margin is var m && (m.Left, m.Top, m.Right, m.Bottom) != (0, 0, 0, 0))
            text += $"  margin {m}";
        if (text != null && element.VerticalAlignment != VerticalAlignment.Stretch)
            text += $"  {element.VerticalAlignment.ToString().ToLower()}";
        if (text != null && element is Control { IsEnabled: false })
            text += "  (disabled)";
        if (text != null)
            Console.WriteLine(indent + text.Trim().Replace("\n", "\n" + indent));
        foreach (var child in element.Children)
            Print(child, text == null ? indent : indent + "  ");
    }
}
