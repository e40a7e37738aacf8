/*
 * Copies the selected rows as XML by way of ObjectHelper. Pasting parses the XML back into T
 * objects, copies them onto the selected items in order, and inserts any left-over objects as new
 * rows after the last selected row.
 */
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;

namespace Excelbehavior
{
    public class CopyPasteXmlStrategy<T> : CopyPasteStrategy where T : class, new()
    {
        public CopyPasteXmlStrategy(DataGrid dataGrid)
            : base(dataGrid)
        {
            // The grid's own clipboard copy is turned off, so only this strategy's XML reaches the
            // clipboard.
            dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
        }

        public override string GetSelectedData()
        {
            List<T> selected = dataGrid.SelectedItems.Cast<T>().ToList();
            return ObjectHelper.ToXml(selected);
        }

        public override void SetData(string textData)
        {
            List<T> data = ObjectHelper.ToEntityList<T>(textData);

            if (string.IsNullOrEmpty(textData) || data.Count == 0)
            {
                // When the pasted text is empty or holds no parsable entities, a message box is
                // queued on the grid's dispatcher and nothing changes.
                dataGrid.Dispatcher.BeginInvoke(() => System.Windows.MessageBox.Show("请选择需要拷贝的数据行。"));
                return;
            }
            int i = 0;
            foreach (var item in dataGrid.SelectedItems)
            {
                if (i >= data.Count)
                    break;
                // Values from the pasted object are copied onto the existing item, so the item
                // keeps its identity in the data source.
                ObjectHelper.CopyForm(item, data[i]);
                i++;
            }

            int index = dataGrid.GetLastSelectdIndex<T>();
            // Objects beyond the number of selected items are inserted as new rows. With 2
            // selected items and 5 parsed objects, objects 2 to 4 are inserted one after another
            // following the last selected row.
            bool restNeedCopy = data.Count > dataGrid.SelectedItems.Count;
            if (restNeedCopy)
            {
                for (int j = i; j < data.Count; j++)
                {
                    dataGrid.AddEntity(data[j], ++index);
                }
            }



        }


    }
}
