// Stand-in for Silverlight's System.Windows.Controls types that the project calls (the DataGrid is in DataGrid.cs).
using System.Collections.Generic;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Panel : FrameworkElement
    {
        readonly List<UIElement> children = new List<UIElement>();

        public List<UIElement> Children
        {
            get { return children; }
        }
    }

    public class Grid : Panel
    {
    }

    /// <summary>
    /// A grid cell's TextBlock reads and writes its row's property, as a two-way binding does.
    /// </summary>
    public class TextBlock : FrameworkElement
    {
        string text = "";
        internal DataGridColumn Column;
        internal object Item;

        public string Text
        {
            get { return Column == null ? text : Column.Read(Item); }
            set
            {
                if (Column == null)
                {
                    text = value ?? "";
                    return;
                }
                try
                {
                    Column.Write(Item, value);
                }
                catch (Exception)
                {
                    // A binding keeps a failed write to itself; the cell goes on showing the property.
                }
            }
        }
    }

    /// <summary>
    /// Keeps every line break in its Text as a bare \r, as Silverlight's TextBox does.
    /// </summary>
    public class TextBox : Control
    {
        string text = "";
        int start;
        int length;

        public string Text
        {
            get { return text; }
            set
            {
                text = Lines(value);
                start = 0;
                length = 0;
            }
        }

        public int SelectionStart
        {
            get { return start; }
            set
            {
                start = Math.Max(0, Math.Min(value, text.Length));
                length = 0;
            }
        }

        public bool AcceptsReturn { get; set; }

        public void SelectAll()
        {
            start = 0;
            length = text.Length;
        }

        /// <summary>
        /// Delete, Ctrl+X and the arrow keys do nothing in this stub, unlike a real TextBox, where
        /// they delete forward, cut, and move the caret.
        /// </summary>
        protected virtual void OnKeyDown(KeyEventArgs e)
        {
            bool command = (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Apple)) != 0;
            if (command && e.Key == Key.C)
            {
                Clipboard.SetText(text.Substring(start, length));
            }
            else if (command && e.Key == Key.V)
            {
                Replace(Clipboard.GetText());
            }
            else if (e.Key == Key.Back)
            {
                if (length == 0 && start > 0)
                {
                    start--;
                    length = 1;
                }
                Replace("");
            }
            else if (e.Key == Key.Enter && AcceptsReturn)
            {
                Replace("\r");
            }
            else if (!command && Typed(e.Key) != null)
            {
                Replace(Typed(e.Key));
            }
        }

        internal void PressKey(KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        void Replace(string typed)
        {
            typed = Lines(typed);
            text = text.Remove(start, length).Insert(start, typed);
            start += typed.Length;
            length = 0;
        }

        static string Lines(string value)
        {
            return (value ?? "").Replace("\r\n", "\r").Replace('\n', '\r');
        }

        /// <summary>
        /// Keys such as Add and Subtract type nothing here, and the letter case follows Shift alone
        /// and not Caps Lock, unlike a real TextBox.
        /// </summary>
        static string Typed(Key key)
        {
            if (key >= Key.A && key <= Key.Z)
            {
                char letter = (char)('a' + (key - Key.A));
                return ((Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? char.ToUpper(letter) : letter).ToString();
            }
            if (key >= Key.D0 && key <= Key.D9) return ((char)('0' + (key - Key.D0))).ToString();
            if (key >= Key.NumPad0 && key <= Key.NumPad9) return ((char)('0' + (key - Key.NumPad0))).ToString();
            return key == Key.Space ? " " : null;
        }
    }
}
