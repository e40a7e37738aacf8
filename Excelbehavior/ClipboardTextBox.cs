/*
 * A multiline TextBox whose ProcessKeyDown lets outside code push a key event through the box's
 * own key handling, as though the key had been pressed there.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Excelbehavior
{
    /// <summary>
    /// 析构´揣TextBox, 涓鸿浆澶皁elected_range鈥濊屾瀯寤恒€
    /// </summary>
    internal class ClipboardTextBox : TextBox
    {
        internal ClipboardTextBox()
        {
            // Without this, Enter would not insert a line break into the text.
            this.AcceptsReturn = true;
        }
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
        /// <summary>
        /// 鍙栧緱鎸夐敭浜嬩欢, 杞彂缁檚elected_range銆
        /// </summary>
        internal void ProcessKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Routes the event through the virtual OnKeyDown, so a subclass override also sees
            // forwarded keys.
            OnKeyDown(e);
        }
    }
}
