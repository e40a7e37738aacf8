/*
 * Moves data between a DataGrid and the system clipboard by replaying the user's copy or paste key
 * event on a hidden multi-line TextBox, and adds an XML-based strategy. To copy, ClipboardHelper
 * loads the text into its one shared TextBox, selects it all and lets the box handle the key. To
 * paste, it selects all so the pasted text replaces the old content, then returns the box's text.
 * The XML strategy serializes the selected T items with DataContractSerializer. On paste it copies
 * the properties of deserialized objects onto the selected rows and inserts any remaining objects
 * after the last selected row.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Mirovik.Pelvodex.Excelbehavior
{
    internal class ClipboardTextBox : TextBox
    {
        internal ClipboardTextBox()
            : base()
        {
            // Multi-line pasted text needs AcceptsReturn, otherwise the box would not keep every
            // pasted row.
            this.AcceptsReturn = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Exposes the protected OnKeyDown so that a key event raised elsewhere runs through the
        /// TextBox's own copy and paste handling.
        /// </summary>
        internal void ProcessKeyDown(KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }
    }
    public static class ClipboardHelper
    {
        /// <summary>
        /// This one box is shared by every strategy and every grid, and as a WPF control it must be
        /// used on the thread that first touched ClipboardHelper.
        /// </summary>
        static ClipboardTextBox dataTextBox;

        static ClipboardHelper()
        {
            dataTextBox = new ClipboardTextBox();
        }

        //将文本设置到Clipboard
        public static void SetData(KeyEventArgs e, string textData)
        {
            dataTextBox.Text = textData;
            dataTextBox.SelectAll();

            //激发复制动作
            dataTextBox.ProcessKeyDown(e);
        }

        //从Clipboard取得文本
        public static string GetData(KeyEventArgs e)
        {
            //全选确认ClipBoard是本文本段
            dataTextBox.SelectAll();

            //激发粘贴动作
            dataTextBox.ProcessKeyDown(e);

            // If the event was not a paste, the text left from the previous call is returned.
            return dataTextBox.Text;
        }
    }
    public class CopyPasteXmlStrategy<T> : CopyPasteStrategy where T : class,new()
    {
        public CopyPasteXmlStrategy(DataGrid dataGrid) : base(dataGrid)
        {
            // None turns off the grid's built-in clipboard copy, so only this strategy's XML is
            // produced.
            dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
        }

        public override string GetSelectedData()
        {
            return dataGrid.SelectedItems.Cast<T>().ToList().ToXml();
        }

        public override void SetData(string textData)
        {
            // On bad or null input ToEntityList shows its own message box and returns an empty
            // list, which then takes the branch below.
            var list = textData.ToEntityList<T>();

            if (string.IsNullOrEmpty(textData) || list.Count == 0)
            {
                // BeginInvoke queues the message box, so it appears after the current key handling
                // finishes.
                dataGrid.Dispatcher.BeginInvoke(() => System.Windows.MessageBox.Show("请选择需要拷贝的数据行。"));
                return;
            }

            int i = 0;
            foreach (var item in dataGrid.SelectedItems)
            {
                if (i >= list.Count)
                {
                    break;
                }
                // Properties are copied onto the existing item, so the grid keeps the same
                // instances; CopyForm enumerates the item's runtime-type properties and reads them
                // from list[i].
                item.CopyForm<object>(list[i]);
                i++;
            }

            var selectedIndex = DataGridExtender.GetLastSelectdIndex<T>(dataGrid);

            // Reads the live selection count, unlike the snapshot taken in the flat strategy.
            var needAdd = list.Count > dataGrid.SelectedItems.Count;
            if (needAdd)
            {
                for (var j = i; j < list.Count; j++)
                {
                    // The deserialized objects themselves are inserted, not copies of them.
                    DataGridExtender.AddEntity<T>(dataGrid, list[j], ++selectedIndex);
                }
            }
        }
    }
}
