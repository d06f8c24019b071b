// Stand-in for Xamarin.Forms (see README): loads a page's XAML onto the page at run time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Builds a page's object tree from XAML text by reflection: it creates each element's type,
    /// sets attributes, events and property elements on it, and collects the objects named by
    /// x:Name. XamlCompilationAttribute drops its argument, and these enum values are 0 and 1,
    /// whereas Xamarin.Forms uses the flags 1 and 2 and keeps the option on the attribute.
    /// </summary>
    public enum XamlCompilationOptions
    {
        Skip,
        Compile
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions compilationOptions)
        {
        }
    }

    public static class XamlLoader
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml";

        // Builds the XAML's elements onto root; returns the elements that carry an x:Name.
        public static IDictionary<string, object> Load(object root, string xaml)
        {
            var names = new Dictionary<string, object>();
            Fill(root, XElement.Parse(xaml), root, names);
            return names;
        }

        static object Create(XElement element, object root, Dictionary<string, object> names)
        {
            var type = ResolveType(element.Name);
            if (type == typeof(DataTemplate))
            {
                var content = element.Elements().Single();
                return new DataTemplate(() => Create(content, root, names));
            }
            if (!element.HasElements && element.Value.Trim() != "")
                return Convert(element.Value.Trim(), type);
            var arguments = element.Element(XName.Get("Arguments", X))?.Elements().Select(e => Create(e, root, names)).ToArray();
            var obj = Activator.CreateInstance(type, arguments);
            Fill(obj, element, root, names);
            return obj;
        }

        static void Fill(object obj, XElement element, object root, Dictionary<string, object> names)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name.NamespaceName != X)
                    SetMember(obj, attribute.Name.LocalName, attribute.Value, root);
                else if (attribute.Name.LocalName == "Name")
                    names[attribute.Value] = obj;
            }
            foreach (var child in element.Elements().Where(e => e.Name.NamespaceName != X))
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(obj, Create(child, root, names), (string)child.Attribute(XName.Get("Key", X)));
                    continue;
                }
                var property = Property(obj.GetType(), child.Name.LocalName.Substring(dot + 1));
                foreach (var value in child.Elements().Select(e => Create(e, root, names)))
                {
                    if (property.GetValue(obj) is IList list)
                        list.Add(value);
                    else
                        property.SetValue(obj, value);
                }
            }
        }

        static void AddContent(object parent, object child, string key)
        {
            if (parent is IDictionary dictionary)
            {
                dictionary.Add(key, child);
                return;
            }
            var property = Property(parent.GetType(), parent.GetType().GetCustomAttribute<ContentPropertyAttribute>(true).Name);
            if (property.GetValue(parent) is IList list)
                list.Add(child);
            else
                property.SetValue(parent, child);
        }

        static void SetMember(object obj, string name, string value, object root)
        {
            var dot = name.IndexOf('.');
            if (dot > 0)
            {
                var setter = ResolveType(XName.Get(name.Substring(0, dot), Forms)).GetMethod("Set" + name.Substring(dot + 1));
                setter.Invoke(null, new[] { obj, Convert(value, setter.GetParameters()[1].ParameterType) });
                return;
            }
            var eventInfo = obj.GetType().GetEvent(name);
            if (eventInfo != null)
            {
                eventInfo.AddEventHandler(obj, Delegate.CreateDelegate(eventInfo.EventHandlerType, root, value));
                return;
            }
            var property = Property(obj.GetType(), name);
            if (value.StartsWith("{"))
            {
                var markup = value.Trim('{', '}').Split(new[] { ' ' }, 2);
                // Any markup extension other than Binding, StaticResource and DynamicResource
                // alike, is looked up only in Application.Current.Resources. Xamarin.Forms
                // searches the element's own resources and its parents' before the application's.
                if (markup[0] == "Binding")
                    ((BindableObject)obj).SetBinding(name, new Binding(markup[1].Trim()));
                else
                    property.SetValue(obj, Application.Current.Resources[markup[1].Trim()]);
                return;
            }
            property.SetValue(obj, Convert(value, property.PropertyType));
        }

        const string Forms = "http://xamarin.com/schemas/2014/forms";

        static Type ResolveType(XName name)
        {
            if (name.NamespaceName == Forms)
                return typeof(Element).Assembly.GetType("Xamarin.Forms." + name.LocalName, true);
            var clrNamespace = name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0];
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(clrNamespace + "." + name.LocalName)).First(t => t != null);
        }

        // The most derived property of that name.
        internal static PropertyInfo Property(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property;
            }
            throw new MissingMemberException(type.Name, name);
        }

        // Attribute text to a property's type.
        internal static object Convert(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(Color))
                return Color.FromHex(text);
            if (type == typeof(Type))
                return ResolveType(XName.Get(text, Forms));
            if (type == typeof(LayoutOptions))
                return typeof(LayoutOptions).GetField(text).GetValue(null);
            // Only "*" and plain numbers are accepted here, so "Auto" or "2*" fail in
            // double.Parse, while Xamarin.Forms' converter takes both.
            if (type == typeof(GridLength))
                return text == "*" ? new GridLength(1, true) : new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(double) && char.IsLetter(text[0]))
                return Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), text), type);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
