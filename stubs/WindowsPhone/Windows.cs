// Stand-in for the phone platform: the part of Silverlight's System.Windows that the app uses, with
// the view loader (Application.LoadComponent) and the UI thread's dispatcher.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ResourceDictionary : Dictionary<object, object> { }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
        public event EventHandler<Input.MouseButtonEventArgs> MouseLeftButtonUp;
        internal bool HasMouseUp => MouseLeftButtonUp != null;
        /// <summary>
        /// The event is raised on this element only; in Silverlight MouseLeftButtonUp is a routed
        /// event that bubbles up through the parents until it is handled.
        /// </summary>
        internal void RaiseMouseUp() => MouseLeftButtonUp?.Invoke(this, new Input.MouseButtonEventArgs());
    }

    public class FrameworkElement : UIElement
    {
        object dataContext;
        internal Dictionary<string, object> Names = new Dictionary<string, object>();
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();
        public FrameworkElement Parent { get; internal set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public Thickness Margin { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        // Inherited from the parent until the element is given its own.
        public object DataContext { get => dataContext ?? Parent?.DataContext; set => dataContext = value; }
        public event RoutedEventHandler Loaded;

        /// <summary>
        /// Only LoadComponent fills Names, and only on the component it builds, so FindName on any
        /// other element gives null here; in Silverlight it searches the whole namescope.
        /// </summary>
        public object FindName(string name) => Names.TryGetValue(name, out var found) ? found : null;

        // The page first, then each element below it, as the phone does when the page is shown.
        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (var child in Children.ToList())
                child.RaiseLoaded();
        }
    }

    public class DataTemplate
    {
        /// <summary>
        /// Silverlight's LoadContent is a method with no arguments. This delegate takes the item,
        /// which becomes the row's DataContext, and the owner, which becomes the row's Parent.
        /// </summary>
        internal Func<object, FrameworkElement, FrameworkElement> LoadContent;
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    /// <summary>
    /// EnableFrameRateCounter is only stored here; on the phone, setting it shows the frame rate
    /// counters on screen.
    /// </summary>
    public class Settings { public bool EnableFrameRateCounter { get; set; } }
    public class SilverlightHost { public Settings Settings { get; } = new Settings(); }

    public class Application
    {
        public Application()
        {
            Current = this;
            // The phone's theme: dark unless the host picks light before the app starts.
            Resources["PhoneBackgroundColor"] = Microsoft.Phone.Emulation.Phone.LightTheme ? Color.FromArgb(255, 255, 255, 255) : Color.FromArgb(255, 0, 0, 0);
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public SilverlightHost Host { get; } = new SilverlightHost();
        public UIElement RootVisual { get; set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal bool RaiseUnhandled()
        {
            var args = new ApplicationUnhandledExceptionEventArgs();
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }

        // Builds the view "/Assembly;component/View.xaml", embedded in the component's assembly under
        // its own name, onto the component.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var name = resourceLocator.OriginalString.Split("component/")[1];
            using var stream = component.GetType().Assembly.GetManifestResourceStream(name);
            var reader = new XamlReader(component);
            reader.Create(XElement.Load(stream), null, component);
            if (component is FrameworkElement root)
                root.Names = reader.Names;
        }
    }

    // Reads a view: elements by namespace, x:Name, attributes as properties or as events joined to
    // the component's handlers, children, property elements, {StaticResource} and one-time {Binding}.
    class XamlReader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        readonly object component;
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        internal XamlReader(object component) { this.component = component; }

        internal object Create(XElement xml, FrameworkElement parent, object target = null, object dataContext = null)
        {
            var obj = target ?? Activator.CreateInstance(TypeOf(xml.Name));
            var element = obj as FrameworkElement;
            if (element != null)
            {
                element.Parent = parent;
                element.DataContext = dataContext;
            }
            foreach (var attribute in xml.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                    Names[attribute.Value] = obj;
                else if (attribute.Name.Namespace == X)
                    continue;
                else if (obj.GetType().GetEvent(name) is { } handler)
                    handler.AddEventHandler(obj, Delegate.CreateDelegate(handler.EventHandlerType, component, attribute.Value));
                else
                {
                    var property = obj.GetType().GetProperty(name);
                    property.SetValue(obj, Value(attribute.Value, property.PropertyType, element ?? parent));
                }
            }
            foreach (var child in xml.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                    SetPropertyElement(obj, child, element);
                else
                    element.Children.Add((FrameworkElement)Create(child, element));
            }
            return obj;
        }

        void SetPropertyElement(object obj, XElement xml, FrameworkElement element)
        {
            var property = obj.GetType().GetProperty(xml.Name.LocalName.Split('.')[1]);
            foreach (var child in xml.Elements())
            {
                object value = child.Name.LocalName == "DataTemplate"
                    ? new DataTemplate { LoadContent = (item, owner) => (FrameworkElement)Create(child.Elements().Single(), owner, null, item) }
                    : Create(child, element);
                if (property.GetValue(obj) is IDictionary dictionary)
                    dictionary[child.Attribute(X + "Key").Value] = value;
                else if (property.GetValue(obj) is IList list)
                    list.Add(value);
                else
                    property.SetValue(obj, value);
            }
        }

        static Type TypeOf(XName name)
        {
            var types = typeof(XamlReader).Assembly.GetTypes();
            if (name.NamespaceName.StartsWith("clr-namespace:"))
                return types.Single(t => t.FullName == name.NamespaceName.Split(':', ';')[1] + "." + name.LocalName);
            return types.Single(t => t.Name == name.LocalName && t.Namespace.StartsWith("System.Windows"));
        }

        static object Value(string text, Type type, FrameworkElement at)
        {
            if (text.StartsWith("{StaticResource "))
            {
                var key = text.Substring(16).TrimEnd('}').Trim();
                for (var e = at; e != null; e = e.Parent)
                    if (e.Resources.TryGetValue(key, out var found))
                        return found;
                return Application.Current.Resources[key];
            }
            if (text.StartsWith("{Binding"))
            {
                var path = text.Substring(8).TrimEnd('}').Trim();
                var source = at.DataContext;
                // Silverlight bindings are OneWay by default and pick up later
                // INotifyPropertyChanged updates, which this read at load time never sees.
                return Convert(path == "" ? source : source?.GetType().GetProperty(path).GetValue(source), type);
            }
            return Convert(text, type);
        }

        static object Convert(object value, Type type)
        {
            if (value is not string text || type == typeof(string) || type == typeof(object))
                return value;
            if (type == typeof(ImageSource))
                return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace System.Windows.Threading
{
    // The UI thread's queue and its SynchronizationContext: what is posted to it runs on the one
    // thread that pumps it, and an exception that escapes raises Application.UnhandledException.
    public class Dispatcher : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        /// <summary>
        /// Silverlight's Dispatcher does not derive from SynchronizationContext and is reached
        /// through BeginInvoke. This one has no BeginInvoke and serves as the context itself, so
        /// Post is the only way work reaches the UI thread.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        // Runs the queue until done() holds or the time is up; idle runs whenever the queue is empty.
        internal bool Run(Func<bool> done, TimeSpan timeout, Action idle)
        {
            var end = DateTime.UtcNow + timeout;
            while (!done())
            {
                if (!queue.TryTake(out var work))
                {
                    idle?.Invoke();
                    var left = end - DateTime.UtcNow;
                    if (done() || left <= TimeSpan.Zero || !queue.TryTake(out work, left))
                        return done();
                }
                try
                {
                    work();
                }
                catch (Exception) when (Application.Current != null)
                {
                    if (!Application.Current.RaiseUnhandled())
                        throw;
                }
            }
            return true;
        }
    }

    public class DispatcherTimer
    {
        Timer timer;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            var ui = SynchronizationContext.Current;
            Stop();
            Timer started = null;
            started = timer = new Timer(_ => ui.Post(__ => { if (timer == started) Tick?.Invoke(this, EventArgs.Empty); }, null), null, Interval, Interval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
