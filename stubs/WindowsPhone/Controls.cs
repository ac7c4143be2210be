// Stand-in for the phone platform: the Silverlight controls, brushes and input events that the app
// and its views use.
using System;
using System.Collections;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        // False makes the control and everything in it ignore touches.
        public bool IsEnabled { get; set; } = true;
    }

    public class Panel : FrameworkElement
    {
        public Media.Brush Background { get; set; }
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class Image : FrameworkElement
    {
        public Media.ImageSource Source { get; set; }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public class ListBox : Control
    {
        IEnumerable itemsSource;
        object selectedItem;

        public DataTemplate ItemTemplate { get; set; }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        // A row is made from ItemTemplate for each item; a new source clears the selection.
        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                Children.Clear();
                // Items are read once here, so later changes to an observable collection add no
                // rows and a null source throws; Silverlight tracks such changes and treats null
                // as an empty list.
                foreach (var item in value)
                    Children.Add(ItemTemplate.LoadContent(item, this));
                SelectedItem = null;
            }
        }

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                if (selectedItem == value)
                    return;
                selectedItem = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }
    }

    public class RadioButton : Control
    {
        bool? isChecked = false;
        public object Content { get; set; }
        public event RoutedEventHandler Checked;

        // Checking one unchecks the radio buttons beside it.
        public bool? IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                if (value != true)
                    return;
                // Grouping here is by parent only, and an unchecked button raises no Unchecked
                // event; Silverlight also groups by GroupName and raises Unchecked.
                foreach (var sibling in Parent.Children)
                    if (sibling != this && sibling is RadioButton other)
                        other.IsChecked = false;
                Checked?.Invoke(this, new RoutedEventArgs());
            }
        }
    }
}

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Media
{
    public record struct Color(byte A, byte R, byte G, byte B)
    {
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color(a, r, g, b);
    }

    public class Brush { }
    public class ImageSource { }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; }
    }
}
