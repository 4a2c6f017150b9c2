// Plain stand-in for the Silverlight plug-in: the members of System.Windows and its namespaces that the
// game calls or its XAML sets, and the plug-in's own part (PluginHost): it starts the App, raises Loaded,
// runs one UI thread with a dispatcher and a clock, and delivers clicks and typing. It draws nothing and
// has no audio out. The XAML loader is in XamlLoader.cs.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public class PropertyMetadata
    {
        internal readonly object DefaultValue;

        public PropertyMetadata(object defaultValue)
        {
            this.DefaultValue = defaultValue;
        }
    }

    public class DependencyProperty
    {
        internal Type PropertyType;

        internal object DefaultValue;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { PropertyType = propertyType, DefaultValue = typeMetadata?.DefaultValue };
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        /// <summary>
        /// An unset property reads its metadata default.
        /// </summary>
        public object GetValue(DependencyProperty dp)
        {
            object value;
            return this.values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            this.values[dp] = value;
        }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            this.TimeSpan = timeSpan;
            this.HasTimeSpan = true;
        }

        public bool HasTimeSpan { get; }

        public TimeSpan TimeSpan { get; }

        public static implicit operator Duration(TimeSpan timeSpan)
        {
            return new Duration(timeSpan);
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public double Opacity { get; set; } = 1;

        public event MouseButtonEventHandler MouseLeftButtonDown;

        internal virtual IEnumerable<UIElement> LogicalChildren
        {
            get { return Enumerable.Empty<UIElement>(); }
        }

        /// <summary>
        /// A click on an element that is no button presses the left mouse button on it.
        /// </summary>
        internal virtual void OnClick()
        {
            this.MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>
        /// The names of the XAML loaded onto this element, where it is the root of one.
        /// </summary>
        internal Dictionary<string, object> NameScope;

        public double Width { get; set; } = double.NaN;

        public double Height { get; set; } = double.NaN;

        public string Name { get; set; }

        public DependencyObject Parent { get; internal set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public event RoutedEventHandler Loaded;

        /// <summary>
        /// Looks the name up in the namescope of the nearest XAML root, this element or a parent.
        /// </summary>
        public object FindName(string name)
        {
            for (FrameworkElement element = this; element != null; element = element.Parent as FrameworkElement)
            {
                if (element.NameScope != null)
                {
                    object found;
                    return element.NameScope.TryGetValue(name, out found) ? found : null;
                }
            }

            return null;
        }

        internal void RaiseLoaded()
        {
            this.Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        internal ApplicationUnhandledExceptionEventArgs(Exception exceptionObject)
        {
            this.ExceptionObject = exceptionObject;
        }

        public Exception ExceptionObject { get; }

        public bool Handled { get; set; }
    }

    public class Application
    {
        private UIElement rootVisual;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        /// <summary>
        /// Once it is set, Loaded is raised on every element of the tree after the work at hand.
        /// </summary>
        public UIElement RootVisual
        {
            get
            {
                return this.rootVisual;
            }
            set
            {
                this.rootVisual = value;
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    foreach (FrameworkElement element in PluginHost.Tree(value, false).OfType<FrameworkElement>().ToList())
                    {
                        element.RaiseLoaded();
                    }
                });
            }
        }

        public event EventHandler<StartupEventArgs> Startup;

        public event EventHandler Exit;

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal void RaiseStartup()
        {
            this.Startup?.Invoke(this, new StartupEventArgs());
        }

        internal void RaiseExit()
        {
            this.Exit?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hands an exception thrown in a callback to UnhandledException, and tells whether it was
        /// handled there.
        /// </summary>
        internal bool Handle(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            this.UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; internal set; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    /// <summary>
    /// The plug-in's own part, which the host page drives: it starts the App, lets time pass and
    /// delivers the user's clicks and typing, all on the one UI thread.
    /// </summary>
    public static class PluginHost
    {
        public static Application Start(Func<Application> create)
        {
            Deployment.Current = new Deployment();
            Application application = create();
            Deployment.Current.Dispatcher.BeginInvoke(application.RaiseStartup);
            Run(TimeSpan.Zero);
            return application;
        }

        /// <summary>
        /// Lets the time pass on the plug-in's clock, running what falls due; in real time the host
        /// waits for it, else the clock moves without waiting.
        /// </summary>
        public static void Run(TimeSpan time, bool realTime = false)
        {
            Deployment.Current.Dispatcher.Run(time, realTime);
        }

        public static void Close()
        {
            Application.Current.RaiseExit();
        }

        /// <summary>
        /// The elements that show, each with all its parents visible, in tree order.
        /// </summary>
        public static IEnumerable<UIElement> Visible()
        {
            return Tree(Application.Current.RootVisual, true);
        }

        /// <summary>
        /// A click on the named element that shows: a button raises Click, a check box toggles, any
        /// other element gets MouseLeftButtonDown. False when no such element shows.
        /// </summary>
        public static bool Click(string name)
        {
            return Deliver<FrameworkElement>(name, element => element.OnClick());
        }

        public static bool Type(string name, string text)
        {
            return Deliver<TextBox>(name, box => box.Text = text);
        }

        internal static IEnumerable<UIElement> Tree(UIElement element, bool visibleOnly)
        {
            if (element == null || (visibleOnly && element.Visibility != Visibility.Visible))
            {
                yield break;
            }

            yield return element;
            foreach (UIElement child in element.LogicalChildren)
            {
                foreach (UIElement descendant in Tree(child, visibleOnly))
                {
                    yield return descendant;
                }
            }
        }

        private static bool Deliver<T>(string name, Action<T> input) where T : FrameworkElement
        {
            T target = Visible().OfType<T>().FirstOrDefault(element => element.Name == name);
            if (target == null)
            {
                return false;
            }

            Deployment.Current.Dispatcher.BeginInvoke(() => input(target));
            Run(TimeSpan.Zero);
            return true;
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The queue of the one UI thread, on a clock of its own that moves only in Run.
    /// </summary>
    public class Dispatcher
    {
        private readonly PriorityQueue<Action, (TimeSpan Due, long Order)> queue = new PriorityQueue<Action, (TimeSpan Due, long Order)>();

        private long order;

        private TimeSpan now;

        public void BeginInvoke(Action action)
        {
            this.After(TimeSpan.Zero, action);
        }

        internal void After(TimeSpan delay, Action action)
        {
            this.queue.Enqueue(action, (this.now + delay, this.order++));
        }

        /// <summary>
        /// An exception thrown in a callback goes to Application.UnhandledException, and ends the
        /// run when it is left unhandled there.
        /// </summary>
        internal void Run(TimeSpan time, bool realTime)
        {
            TimeSpan start = this.now;
            Stopwatch clock = Stopwatch.StartNew();
            Action action;
            (TimeSpan Due, long Order) when;
            while (this.queue.TryPeek(out action, out when) && when.Due <= start + time)
            {
                this.queue.Dequeue();
                if (realTime && when.Due - start > clock.Elapsed)
                {
                    Thread.Sleep(when.Due - start - clock.Elapsed);
                }

                this.now = when.Due;
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    if (!Application.Current.Handle(exception))
                    {
                        throw;
                    }
                }
            }

            if (realTime && time > clock.Elapsed)
            {
                Thread.Sleep(time - clock.Elapsed);
            }

            this.now = start + time;
        }
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseButtonEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    /// <summary>
    /// The page's script runs nowhere here: what it is given is written to standard error, as the
    /// page's console.
    /// </summary>
    public class HtmlWindow
    {
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }
}

// Only named in usings.
namespace System.Windows.Ink
{
    internal class Placeholder
    {
    }
}

namespace System.Windows.Documents
{
    internal class Placeholder
    {
    }
}

namespace System.Windows.Resources
{
    internal class Placeholder
    {
    }
}

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            ((FrameworkElement)item).Parent = this.owner;
            base.InsertItem(index, item);
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            this.Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        internal override IEnumerable<UIElement> LogicalChildren
        {
            get { return this.Children; }
        }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0d));

        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0d));
    }

    public class Grid : Panel
    {
    }

    [ContentProperty("Content")]
    public class UserControl : FrameworkElement
    {
        private UIElement content;

        public UIElement Content
        {
            get
            {
                return this.content;
            }
            set
            {
                this.content = value;
                ((FrameworkElement)value).Parent = this;
            }
        }

        internal override IEnumerable<UIElement> LogicalChildren
        {
            get { return this.content == null ? Enumerable.Empty<UIElement>() : new[] { this.content }; }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class TextBox : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class ButtonBase : FrameworkElement
    {
        public object Content { get; set; }

        public event RoutedEventHandler Click;

        internal override void OnClick()
        {
            this.Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ButtonBase
    {
        private bool? isChecked = false;

        /// <summary>
        /// A change raises Checked or Unchecked, whether the user or the code makes it.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    (value == true ? this.Checked : this.Unchecked)?.Invoke(this, new RoutedEventArgs());
                }
            }
        }

        public event RoutedEventHandler Checked;

        public event RoutedEventHandler Unchecked;

        internal override void OnClick()
        {
            this.IsChecked = this.IsChecked != true;
            base.OnClick();
        }
    }

    public enum MediaElementState
    {
        Closed,
        Stopped,
        Playing
    }

    /// <summary>
    /// No audio out: it keeps its source and its state, and its media never ends.
    /// </summary>
    public class MediaElement : FrameworkElement
    {
        private Stream source;

        public bool AutoPlay { get; set; } = true;

        public double Volume { get; set; } = 0.5;

        public bool IsMuted { get; set; }

        public MediaElementState CurrentState { get; private set; }

#pragma warning disable CS0067
        public event RoutedEventHandler MediaEnded;
#pragma warning restore CS0067

        public void SetSource(Stream stream)
        {
            this.source = stream ?? throw new ArgumentNullException(nameof(stream));
            this.CurrentState = this.AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
        }

        public void Play()
        {
            if (this.source != null)
            {
                this.CurrentState = MediaElementState.Playing;
            }
        }

        public void Stop()
        {
            if (this.source != null)
            {
                this.CurrentState = MediaElementState.Stopped;
            }
        }
    }
}

namespace System.Windows.Shapes
{
    public class Ellipse : FrameworkElement
    {
    }

    public class Rectangle : FrameworkElement
    {
    }

    public class Path : FrameworkElement
    {
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A;

        public byte R;

        public byte G;

        public byte B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
    }

    [ContentProperty("GradientStops")]
    public class RadialGradientBrush : DependencyObject
    {
        public List<GradientStop> GradientStops { get; } = new List<GradientStop>();
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }

        public double? To { get; set; }
    }

    /// <summary>
    /// Animates nothing: Begin raises Completed after its Duration, else its longest child's, and at
    /// once when it has neither; Stop, or another Begin, cancels that.
    /// </summary>
    [ContentProperty("Children")]
    public class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register("TargetName", typeof(string), typeof(Storyboard), null);

        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.Register("TargetProperty", typeof(string), typeof(Storyboard), null);

        private int begun;

        public List<Timeline> Children { get; } = new List<Timeline>();

        public event EventHandler Completed;

        public void Begin()
        {
            int run = ++this.begun;
            TimeSpan length = this.Duration.HasTimeSpan ? this.Duration.TimeSpan : this.Children.Select(child => child.Duration.TimeSpan).DefaultIfEmpty().Max();
            Deployment.Current.Dispatcher.After(length, delegate
            {
                if (run == this.begun)
                {
                    this.Completed?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Stop()
        {
            this.begun++;
        }
    }
}
