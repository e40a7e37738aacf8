// Stand-in for Silverlight's System.Windows types (System.Windows.dll) that the project calls.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using SilverlightStandIn;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class DependencyObject
    {
        /// <summary>
        /// Every element shares the one UI dispatcher.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Ui; }
        }
    }

    public class UIElement : DependencyObject
    {
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;

        internal void RaiseKeyDown(KeyEventArgs e)
        {
            if (KeyDown != null) KeyDown(this, e);
        }

        internal void RaiseKeyUp(KeyEventArgs e)
        {
            if (KeyUp != null) KeyUp(this, e);
        }

        internal void RaiseGotFocus(object originalSource)
        {
            if (GotFocus != null) GotFocus(this, new RoutedEventArgs { OriginalSource = originalSource });
        }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        public object Tag { get; set; }

        /// <summary>
        /// Finds an element that LoadComponent built from this element's XAML by its x:Name.
        /// </summary>
        public object FindName(string name)
        {
            object found;
            Names.TryGetValue(name, out found);
            return found;
        }

        internal void RaiseLoaded()
        {
            if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal void RaiseUnloaded()
        {
            if (Unloaded != null) Unloaded(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class Application
    {
        const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; internal set; }

        public UIElement RootVisual { get; set; }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Reads the XAML that ships in the component's assembly under the name the locator ends in
        /// ("/Assembly;component/Page.xaml") and builds the elements it names under the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            string resource = path.Substring(path.IndexOf(";component/") + ";component/".Length);
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(resource))
            {
                AddChildren(component, XElement.Load(stream), component as FrameworkElement);
            }
        }

        static void AddChildren(object parent, XElement xaml, FrameworkElement scope)
        {
            // Property elements such as <Application.Resources> build nothing.
            foreach (XElement child in xaml.Elements().Where(x => !x.Name.LocalName.Contains(".")))
            {
                var element = (UIElement)Activator.CreateInstance(typeof(Control).Assembly.GetType("System.Windows.Controls." + child.Name.LocalName, true));
                XAttribute name = child.Attribute(XName.Get("Name", Xaml));
                if (name != null) scope.Names[name.Value] = element;
                AddChildren(element, child, scope);

                if (parent is Panel) ((Panel)parent).Children.Add(element);
                else if (parent is UserControl) ((UserControl)parent).Content = element;
            }
        }

        internal void RaiseStartup()
        {
            if (Startup != null) Startup(this, new StartupEventArgs());
        }

        internal void RaiseExit()
        {
            if (Exit != null) Exit(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs a handler as the host calls it: an exception that escapes it goes to the current
        /// application's UnhandledException, and on up unless a handler marks it handled.
        /// </summary>
        internal static void Guard(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
                if (Current != null && Current.UnhandledException != null) Current.UnhandledException(Current, args);
                if (!args.Handled) throw;
            }
        }
    }

    public class Deployment : DependencyObject
    {
        static readonly Deployment current = new Deployment();

        public static Deployment Current
        {
            get { return current; }
        }
    }

    /// <summary>
    /// Shows its text in the host's output, where the browser would show a dialog.
    /// </summary>
    public static class MessageBox
    {
        public static void Show(string messageText)
        {
            PluginHost.Shown.Add("MessageBox: " + messageText);
        }
    }

    public static class Clipboard
    {
        static string text = "";

        public static string GetText()
        {
            return text;
        }

        public static void SetText(string value)
        {
            text = value ?? "";
        }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        static readonly HtmlWindow window = new HtmlWindow();

        public static HtmlWindow Window
        {
            get { return window; }
        }
    }

    /// <summary>
    /// Shows the script in the host's output, where the browser would run it (and, for a
    /// `throw`, report a script error).
    /// </summary>
    public sealed class HtmlWindow
    {
        public object Eval(string code)
        {
            PluginHost.Shown.Add("Eval: " + code);
            return null;
        }
    }
}
