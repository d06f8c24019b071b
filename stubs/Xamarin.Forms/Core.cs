// Stand-in for Xamarin.Forms (see README): the element tree, bindings, styles and the small value types the app uses.
// It draws nothing; a host reads the tree and does what a phone's platform does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public class BindableProperty
    {
        public BindableProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }

    public enum BindingMode
    {
        Default
    }

    public class Binding
    {
        /// <summary>
        /// Mode, converter and converter parameter are dropped in this stub, so a bound value never
        /// passes through a converter, unlike Xamarin.Forms, which applies one when given.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, object converter = null, object converterParameter = null, string stringFormat = null)
        {
            Path = path;
            StringFormat = stringFormat;
        }

        public string Path { get; }
        public string StringFormat { get; }

        internal object Evaluate(object source)
        {
            foreach (var part in Path.Split('.'))
                source = source?.GetType().GetProperty(part)?.GetValue(source);
            return StringFormat == null || source == null ? source : string.Format(CultureInfo.CurrentCulture, StringFormat, source);
        }
    }

    public class BindableObject
    {
        readonly Dictionary<string, Binding> bindings = new Dictionary<string, Binding>();
        object bindingContext;
        bool contextSet;

        public object BindingContext
        {
            get { return bindingContext; }
            set
            {
                contextSet = true;
                SetContext(value);
            }
        }

        public void SetBinding(BindableProperty property, string path) => SetBinding(property.PropertyName, new Binding(path));

        public void SetBinding(BindableProperty property, Binding binding) => SetBinding(property.PropertyName, binding);

        internal void SetBinding(string propertyName, Binding binding)
        {
            bindings[propertyName] = binding;
            if (bindingContext != null)
                Apply(propertyName, binding);
        }

        internal void InheritContext(object context)
        {
            if (!contextSet && context != null)
                SetContext(context);
        }

        internal virtual IEnumerable<BindableObject> LogicalChildren => Enumerable.Empty<BindableObject>();

        void SetContext(object context)
        {
            bindingContext = context;
            foreach (var binding in bindings)
                Apply(binding.Key, binding.Value);
            foreach (var child in LogicalChildren.Where(c => c != null))
                child.InheritContext(context);
        }

        /// <summary>
        /// A value is read only when the binding or the context is set. Later changes on the source
        /// are not followed, unlike Xamarin.Forms, which updates the target when the source raises
        /// PropertyChanged.
        /// </summary>
        void Apply(string propertyName, Binding binding)
        {
            var property = XamlLoader.Property(GetType(), propertyName);
            var value = binding.Evaluate(bindingContext);
            property.SetValue(this, property.PropertyType == typeof(string) ? value?.ToString() : value);
        }
    }

    public class Element : BindableObject
    {
        public Element Parent { get; set; }
        public string AutomationId { get; set; }

        internal T Adopt<T>(T child) where T : Element
        {
            if (child != null)
            {
                child.Parent = this;
                child.InheritContext(BindingContext);
            }
            return child;
        }
    }

    // The children of an element: each one added gets the element as its parent.
    public class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element owner;

        internal ElementCollection(Element owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, owner.Adopt(item));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    [ContentProperty("Setters")]
    public class Style
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void ApplyTo(object target)
        {
            foreach (var setter in Setters)
            {
                var property = XamlLoader.Property(target.GetType(), setter.Property);
                property.SetValue(target, setter.Value is string text ? XamlLoader.Convert(text, property.PropertyType) : setter.Value);
            }
        }
    }

    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    public class DataTemplate
    {
        readonly Func<object> loadTemplate;

        public DataTemplate(Func<object> loadTemplate)
        {
            this.loadTemplate = loadTemplate;
        }

        public object CreateContent() => loadTemplate();
    }

    public class Command : ICommand
    {
        readonly Action execute;

        public Command(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute();
    }

    public struct Color
    {
        public Color(double r, double g, double b, double a = 1)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        /// <summary>
        /// This stub reads only the low six hex digits and always sets alpha to 1, so an #AARRGGBB
        /// string loses its alpha and #RGB shorthand is read as a plain number. Xamarin.Forms
        /// handles both forms.
        /// </summary>
        public static Color FromHex(string hex)
        {
            var value = uint.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
            return new Color((value >> 16 & 0xFF) / 255.0, (value >> 8 & 0xFF) / 255.0, (value & 0xFF) / 255.0);
        }
    }

    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public struct GridLength
    {
        public GridLength(double value, bool isStar = false)
        {
            Value = value;
            IsStar = isStar;
        }

        public double Value { get; }
        public bool IsStar { get; }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public enum NamedSize
    {
        Default,
        Micro,
        Small,
        Medium,
        Large
    }

    public enum FontAttributes
    {
        None,
        Bold,
        Italic
    }

    public enum TextAlignment
    {
        Start,
        Center,
        End
    }

    public enum LineBreakMode
    {
        NoWrap,
        WordWrap
    }

    public enum StackOrientation
    {
        Vertical,
        Horizontal
    }

    public enum SeparatorVisibility
    {
        Default,
        None
    }

    public enum ListViewCachingStrategy
    {
        RetainElement,
        RecycleElement
    }

    public enum ToolbarItemOrder
    {
        Default,
        Primary,
        Secondary
    }

    public enum MasterBehavior
    {
        Default,
        SplitOnPortrait
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string UWP = "UWP";

        // A platform that is neither iOS nor UWP: the pages take their default branches.
        public static string RuntimePlatform => "Console";

        // The host hears of every address the app opens, as a phone's browser or mail app would.
        public static event Action<Uri> UriOpened;

        public static void OpenUri(Uri uri) => UriOpened?.Invoke(uri);

        /// <summary>
        /// Fixed sizes in this stub, where Xamarin.Forms asks the running platform for them.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }
    }

    public class ImageSource
    {
        public string Resource { get; private set; }

        // The image must be embedded in the calling assembly under that name, as on a phone.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ImageSource FromResource(string resource)
        {
            if (System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceInfo(resource) == null)
                throw new ArgumentException("No embedded image named " + resource);
            return new ImageSource { Resource = resource };
        }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item)
        {
            Group = group;
            Item = item;
        }

        public object Group { get; }
        public object Item { get; }
    }

    public class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    // The app imports this namespace; nothing in it is called.
    static class Unused
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    static class Unused
    {
    }
}
