// Stand-in for the Silverlight browser plug-in's plumbing: starts an app, sends the user's keys and clicks to the
// focused grid, runs the UI queue after each, and prints the grid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SilverlightStandIn
{
    public class PluginHost
    {
        /// <summary>
        /// What MessageBox.Show and HtmlPage.Window.Eval showed since the grid was last printed.
        /// </summary>
        internal static readonly List<string> Shown = new List<string>();

        readonly Application app;
        UIElement root;
        string clipboardSeen;

        /// <summary>
        /// Hosts a grid on its own, focused, as a library's caller places it.
        /// </summary>
        public PluginHost(DataGrid grid) : this(null, grid)
        {
            grid.Focus();
        }

        PluginHost(Application app, UIElement root)
        {
            Application.Current = app;
            Dispatcher.Ui.Clear();
            Shown.Clear();
            clipboardSeen = Clipboard.GetText();
            this.app = app;
            Show(root);
        }

        void Show(UIElement root)
        {
            this.root = root;
            Grid = Tree(root).OfType<DataGrid>().FirstOrDefault();
        }

        public DataGrid Grid { get; private set; }

        /// <summary>
        /// Raises Startup, shows the RootVisual (Loaded) and focuses its first DataGrid.
        /// </summary>
        public static PluginHost Start(Application app)
        {
            var host = new PluginHost(app, null);
            Application.Guard(app.RaiseStartup);
            host.Show(app.RootVisual);
            foreach (FrameworkElement element in Tree(app.RootVisual)) Application.Guard(element.RaiseLoaded);
            host.Grid.Focus();
            RunQueue();
            return host;
        }

        public static void RunQueue()
        {
            Dispatcher.Ui.Run();
        }

        /// <summary>
        /// One key press on the focused element, the grid or its edit TextBox: KeyDown, then KeyUp.
        /// </summary>
        public void Press(Key key, ModifierKeys modifiers = ModifierKeys.None)
        {
            Keyboard.Modifiers = modifiers;
            try
            {
                Grid.Focus();
                Application.Guard(() =>
                {
                    var down = new KeyEventArgs(key, (object)Grid.EditBox ?? Grid);
                    if (Grid.EditBox != null) Grid.EditBox.PressKey(down);
                    Grid.OnKeyDown(down);
                    Grid.RaiseKeyDown(down);
                });
                Application.Guard(() => Grid.RaiseKeyUp(new KeyEventArgs(key, (object)Grid.EditBox ?? Grid)));
            }
            finally
            {
                Keyboard.Modifiers = ModifierKeys.None;
            }
            RunQueue();
        }

        /// <summary>
        /// A mouse click on a cell: selects the row (or, with Ctrl, adds it) and makes the column current.
        /// </summary>
        public void Click(int row, string column = null, bool ctrl = false)
        {
            Grid.Focus();
            Application.Guard(() =>
            {
                object item = Grid.Items[row];
                if (ctrl) Grid.AddToSelection(item);
                else Grid.SelectedItem = item;
                if (column != null) Grid.CurrentColumn = ColumnNamed(column);
            });
            RunQueue();
        }

        DataGridColumn ColumnNamed(string column)
        {
            int index;
            return int.TryParse(column, out index) ? Grid.Columns.ElementAtOrDefault(index) : Grid.Columns.FirstOrDefault(c => c.Header == column);
        }

        /// <summary>
        /// Does one user action (a key such as Insert or Ctrl+C, "type TEXT", "click ROW [COLUMN]",
        /// "ctrl-click ROW" or "clipboard TEXT") and returns the grid and whatever was shown.
        /// </summary>
        public string Do(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            string[] clicked = rest.Split(' ');
            int row;

            if ((words[0] == "click" || words[0] == "ctrl-click") && int.TryParse(clicked[0], out row) && row >= 0 && row < Grid.Items.Count
                && (clicked.Length == 1 || ColumnNamed(clicked[1]) != null))
            {
                Click(row, clicked.Length > 1 ? clicked[1] : null, words[0] == "ctrl-click");
            }
            else if (words[0] == "type")
            {
                foreach (char c in rest) Type(c);
            }
            else if (words[0] == "clipboard")
            {
                Clipboard.SetText(rest.Replace("\\t", "\t").Replace("\\r", "\r").Replace("\\n", "\n"));
            }
            else if (words[0].Length > 0 && !PressNamed(words[0]))
            {
                Shown.Add("Not an action: " + line);
            }
            return Render();
        }

        bool PressNamed(string name)
        {
            string[] parts = name.Split('+');
            var modifiers = ModifierKeys.None;
            foreach (string part in parts.Take(parts.Length - 1))
            {
                if (part == "Ctrl") modifiers |= ModifierKeys.Control;
                else if (part == "Shift") modifiers |= ModifierKeys.Shift;
                else if (part == "Alt") modifiers |= ModifierKeys.Alt;
                else return false;
            }
            Key key;
            if (!Enum.TryParse(parts[parts.Length - 1], out key) || !Enum.IsDefined(typeof(Key), key)) return false;
            Press(key, modifiers);
            return true;
        }

        void Type(char c)
        {
            char upper = char.ToUpperInvariant(c);
            if (upper >= 'A' && upper <= 'Z') Press(Key.A + (upper - 'A'), c == upper ? ModifierKeys.Shift : ModifierKeys.None);
            else if (c >= '0' && c <= '9') Press(Key.D0 + (c - '0'));
            else if (c == ' ') Press(Key.Space);
            else Shown.Add("No key types " + c);
        }

        /// <summary>
        /// Every row with its cells (">" marks a selected row, [ ] the current cell, { } the
        /// edited cell's text), then the edit's validation error, what was shown, and the
        /// clipboard when it changed.
        /// </summary>
        public string Render()
        {
            var text = new StringBuilder();
            if (Grid == null) return text.ToString();
            text.AppendLine("    " + string.Join(" | ", Grid.Columns.Select(c => c.Header)));
            List<object> items = Grid.Items;
            for (int row = 0; row < items.Count; row++)
            {
                string mark = Grid.SelectedItems.Contains(items[row]) ? ">" : " ";
                text.AppendLine(mark + row.ToString().PadLeft(2) + " " + string.Join(" | ", Grid.Columns.Select(c => Cell(items[row], c))));
            }
            if (Grid.EditError != null) text.AppendLine("Error: " + Grid.EditError);
            foreach (string shown in Shown) text.AppendLine(shown);
            Shown.Clear();
            if (Clipboard.GetText() != clipboardSeen)
            {
                clipboardSeen = Clipboard.GetText();
                text.AppendLine("Clipboard: " + clipboardSeen.Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n"));
            }
            return text.ToString();
        }

        string Cell(object item, DataGridColumn column)
        {
            FrameworkElement content = column.GetCellContent(item);
            string text = content is TextBox ? "{" + ((TextBox)content).Text + "}" : ((TextBlock)content).Text;
            return item == Grid.SelectedItem && column == Grid.CurrentColumn ? "[" + text + "]" : text;
        }

        /// <summary>
        /// Takes the hosted elements out of the visual tree and shows them again, as switching
        /// tabs does: Unloaded, then Loaded, on each element.
        /// </summary>
        public void Reload()
        {
            foreach (FrameworkElement element in Tree(root)) Application.Guard(element.RaiseUnloaded);
            foreach (FrameworkElement element in Tree(root)) Application.Guard(element.RaiseLoaded);
            RunQueue();
        }

        /// <summary>
        /// Unloads the page (Unloaded on each element) and raises Exit.
        /// </summary>
        public void Close()
        {
            foreach (FrameworkElement element in Tree(root)) Application.Guard(element.RaiseUnloaded);
            if (app != null) Application.Guard(app.RaiseExit);
            RunQueue();
        }

        static IEnumerable<UIElement> Tree(UIElement element)
        {
            if (element == null) yield break;
            yield return element;
            IEnumerable<UIElement> children = element is Panel ? ((Panel)element).Children
                : element is UserControl ? new[] { ((UserControl)element).Content } : new UIElement[0];
            foreach (UIElement child in children.SelectMany(Tree)) yield return child;
        }
    }
}
