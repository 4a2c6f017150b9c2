// Part of the plain stand-in for the Silverlight plug-in: Application.LoadComponent's XAML loader. It
// loads a XAML file embedded in the component's assembly onto its x:Class instance. An attribute sets
// the property of its name, converted to its type; Owner.Name sets an attached property; an event
// attribute hooks the named method of the x:Class instance; children go to the content property; x:Name
// registers in the file's own namescope. What only paints has no member here and is dropped, but the
// objects inside it are still made and named.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly Dictionary<string, Type> PresentationTypes = typeof(XamlLoader).Assembly.GetExportedTypes()
            .Where(type => type.Namespace.StartsWith("System.Windows") && type.Namespace != "System.Windows.Interactivity")
            .ToDictionary(type => type.Name);

        /// <summary>
        /// "/Boxball;component/Ball.xaml" is the resource "Boxball.Ball.xaml" of the component's assembly.
        /// </summary>
        public static void Load(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            var names = new Dictionary<string, object>();
            using (Stream stream = component.GetType().Assembly.GetManifestResourceStream(parts[0] + "." + parts[1].Replace('/', '.')))
            {
                Fill(component, XElement.Load(stream), component, names);
            }

            if (component is FrameworkElement element)
            {
                element.NameScope = names;
            }
        }

        private static object Create(XElement element, object root, Dictionary<string, object> names)
        {
            Type type = ResolveType(element.Name, root) ?? throw new InvalidOperationException("No type for the XAML element " + element.Name);
            object made = Activator.CreateInstance(type);
            Fill(made, element, root, names);
            return made;
        }

        private static void Fill(object target, XElement element, object root, Dictionary<string, object> names)
        {
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                {
                    names.Add(attribute.Value, target);
                    if (target is FrameworkElement framework)
                    {
                        framework.Name = attribute.Value;
                    }
                }
                else if (attribute.Name.Namespace == X)
                {
                }
                else if (name.Contains('.'))
                {
                    XNamespace space = attribute.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : attribute.Name.Namespace;
                    string[] parts = name.Split('.');
                    if (ResolveType(space + parts[0], root)?.GetField(parts[1] + "Property")?.GetValue(null) is DependencyProperty property)
                    {
                        ((DependencyObject)target).SetValue(property, Convert(attribute.Value, property.PropertyType));
                    }
                }
                else if (target.GetType().GetProperty(name) is PropertyInfo property && property.CanWrite)
                {
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
                }
                else if (target.GetType().GetEvent(name) is EventInfo handled)
                {
                    MethodInfo method = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, root, method));
                }
            }

            foreach (XElement child in element.Elements())
            {
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 2)
                {
                    // A property element: the element's own property, or an attached collection that its
                    // owner gets for the element.
                    object holder = target.GetType().GetProperty(parts[1])?.GetValue(target)
                        ?? ResolveType(child.Name.Namespace + parts[0], root)?.GetMethod("Get" + parts[1])?.Invoke(null, new[] { target });
                    foreach (XElement item in child.Elements())
                    {
                        if (holder != null)
                        {
                            Add(holder, Create(item, root, names), item);
                        }
                        else if (ResolveType(item.Name, root) != null)
                        {
                            Create(item, root, names);
                        }
                    }
                }
                else
                {
                    PropertyInfo content = target.GetType().GetProperty(target.GetType().GetCustomAttribute<ContentPropertyAttribute>().Name);
                    object item = Create(child, root, names);
                    if (content.CanWrite)
                    {
                        content.SetValue(target, item);
                    }
                    else
                    {
                        Add(content.GetValue(target), item, child);
                    }
                }
            }
        }

        private static void Add(object holder, object item, XElement element)
        {
            if (holder is IDictionary dictionary)
            {
                dictionary.Add((string)element.Attribute(X + "Name"), item);
            }
            else
            {
                ((IList)holder).Add(item);
            }
        }

        /// <summary>
        /// A clr-namespace type is looked for in the component's assembly, then in the stand-in's; any
        /// other namespace is the plug-in's own.
        /// </summary>
        private static Type ResolveType(XName name, object root)
        {
            Type type;
            if (!name.NamespaceName.StartsWith("clr-namespace:"))
            {
                return PresentationTypes.TryGetValue(name.LocalName, out type) ? type : null;
            }

            string fullName = name.NamespaceName.Substring(14).Split(';')[0] + "." + name.LocalName;
            return root.GetType().Assembly.GetType(fullName) ?? typeof(XamlLoader).Assembly.GetType(fullName);
        }

        private static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }

            if (type == typeof(Duration))
            {
                return new Duration(TimeSpan.Parse(text, CultureInfo.InvariantCulture));
            }

            if (type == typeof(Color))
            {
                // #AARRGGBB, or a colour's name.
                Drawing.Color color = text.StartsWith("#") ? Drawing.Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber)) : Drawing.Color.FromName(text);
                return Color.FromArgb(color.A, color.R, color.G, color.B);
            }

            return type == typeof(object) ? text : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
