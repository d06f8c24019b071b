// Stand-in for Xamarin.Forms (see README): the views, layouts and cells the app builds.
// Members marked "host" are what a phone's platform calls when the user touches the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Views and cells hold their values in plain auto-properties, so setting one notifies no
    /// binding, unlike Xamarin.Forms, where these are bindable properties. The host methods
    /// (Layout, Tap, TapRow and the rest) raise their events directly.
    /// </summary>
    public class VisualElement : Element
    {
        Style style;

        public Color BackgroundColor { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public double WidthRequest { get; set; } = -1;
        public double HeightRequest { get; set; } = -1;
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;

        public event EventHandler SizeChanged;

        public Style Style
        {
            get { return style; }
            set
            {
                style = value;
                value?.ApplyTo(this);
            }
        }

        // host: the screen gives the element its size.
        public void Layout(double width, double height)
        {
            if (Width == width && Height == height)
                return;
            Width = width;
            Height = height;
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class View : VisualElement
    {
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public Thickness Margin { get; set; }
        public IList<TapGestureRecognizer> GestureRecognizers { get; } = new List<TapGestureRecognizer>();
        internal int Row { get; set; }
        internal int Column { get; set; }
    }

    public class TapGestureRecognizer
    {
        public event EventHandler Tapped;

        // host: the user taps the view that holds this recognizer.
        public void Tap(View view) => Tapped?.Invoke(view, EventArgs.Empty);
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = new BindableProperty(nameof(Text));

        public string Text { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; } = Device.GetNamedSize(NamedSize.Default, typeof(Label));
        public FontAttributes FontAttributes { get; set; }
        public LineBreakMode LineBreakMode { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public Color BorderColor { get; set; }
        public int BorderRadius { get; set; }
        public double BorderWidth { get; set; }
        public ICommand Command { get; set; }

        public event EventHandler Clicked;

        // host: the user taps the button.
        public void Tap()
        {
            // This raises Clicked and runs Command even when IsEnabled is false, without asking
            // CanExecute and with a null parameter. Xamarin.Forms passes CommandParameter and
            // skips a disabled button.
            Clicked?.Invoke(this, EventArgs.Empty);
            Command?.Execute(null);
        }
    }

    public class SearchBar : View
    {
        public string Text { get; set; }
        public string Placeholder { get; set; }
        public Color PlaceholderColor { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }

        public event EventHandler SearchButtonPressed;

        // host: the user presses the keyboard's search key.
        public void PressSearch() => SearchButtonPressed?.Invoke(this, EventArgs.Empty);
    }

    public class Switch : View
    {
        bool isToggled;

        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled
        {
            get { return isToggled; }
            set
            {
                if (isToggled == value)
                    return;
                isToggled = value;
                Toggled?.Invoke(this, new ToggledEventArgs(value));
            }
        }
    }

    public class ActivityIndicator : View
    {
        public Color Color { get; set; }
        public bool IsRunning { get; set; }
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
    }

    public class BoxView : View
    {
    }

    public class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    [ContentProperty("Children")]
    public class Layout<T> : Layout where T : View
    {
        public Layout()
        {
            Children = CreateChildren();
        }

        public IList<T> Children { get; }

        internal virtual IList<T> CreateChildren() => new ElementCollection<T>(this);

        internal override IEnumerable<BindableObject> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class Grid : Layout<View>
    {
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public new GridChildren Children => (GridChildren)base.Children;

        internal override IList<View> CreateChildren() => new GridChildren(this);

        /// <summary>
        /// SetRow and SetColumn cast to View, so any other BindableObject throws here. In
        /// Xamarin.Forms they set an attached property that any bindable object can hold.
        /// </summary>
        public static void SetRow(BindableObject view, int value) => ((View)view).Row = value;

        public static void SetColumn(BindableObject view, int value) => ((View)view).Column = value;

        public class GridChildren : ElementCollection<View>
        {
            internal GridChildren(Element owner) : base(owner)
            {
            }

            public void Add(View view, int left, int top)
            {
                view.Column = left;
                view.Row = top;
                Add(view);
            }
        }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        View content;

        public View Content
        {
            get { return content; }
            set { content = Adopt(value); }
        }

        internal override IEnumerable<BindableObject> LogicalChildren => new[] { content };
    }

    public class ListView : View
    {
        object selectedItem;
        object header;

        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public Color SeparatorColor { get; set; }
        public bool HasUnevenRows { get; set; }
        public ListViewCachingStrategy CachingStrategy { get; set; }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;

        public object Header
        {
            get { return header; }
            set { header = value is Element element ? Adopt(element) : value; }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value))
                    return;
                selectedItem = value;
                ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value));
            }
        }

        internal override IEnumerable<BindableObject> LogicalChildren => new[] { header as BindableObject };

        // host: the cell that shows an item, made from ItemTemplate with the item as its BindingContext.
        public Cell CreateCell(object item)
        {
            var cell = (Cell)ItemTemplate.CreateContent();
            cell.Parent = this;
            cell.BindingContext = item;
            return cell;
        }

        // host: a row comes into view.
        public void Appear(object item) => ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item));

        // host: the user taps a row, which selects it.
        public void TapRow(object item)
        {
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item));
        }
    }

    public class Cell : Element
    {
    }

    public class TextCell : Cell
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public string Detail { get; set; }
        public Color DetailColor { get; set; }
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get { return view; }
            set { view = Adopt(value); }
        }

        internal override IEnumerable<BindableObject> LogicalChildren => new[] { view };
    }

    public class ToolbarItem : Element
    {
        public string Text { get; set; }
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
        public ICommand Command { get; set; }

        // host: the user taps the toolbar item.
        public void Tap() => Command?.Execute(null);
    }
}
