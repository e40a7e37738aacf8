/*
 * Routes clipboard text through one hidden ClipboardTextBox shared by every caller. SetData loads
 * the text, selects all of it and hands the caller's key event to the box. GetData selects all,
 * hands the key event to the box, then reads back whatever text the box now holds.
 */
using System.Windows.Input;

namespace Excelbehavior
{
    public static class ClipboardHelper
    {
        static ClipboardTextBox dataTextBox;
        static ClipboardHelper()
        {
            dataTextBox = new ClipboardTextBox();
        }
        public static void SetData(KeyEventArgs e, string textData)
        {
            // The box is static and reused, so its text is replaced on every call.
            dataTextBox.Text = textData;
            dataTextBox.SelectAll();
            dataTextBox.ProcessKeyDown(e);
        }

        public static string GetData(KeyEventArgs e)
        {
            dataTextBox.SelectAll();
            dataTextBox.ProcessKeyDown(e);
            return dataTextBox.Text;
        }
    }
}
