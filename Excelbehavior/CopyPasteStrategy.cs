/*
 * Defines how a DataGrid copies and pastes rows. Copy takes text from GetSelectedData and passes
 * it to ClipboardHelper, and Paste does the reverse into SetData. The flat strategy writes the
 * selected rows as tab-separated cell text, one line per row. On paste it fills the selected rows
 * in order, then inserts new T rows after the last selected row for any leftover lines.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;

namespace Excelbehavior
{
    public abstract class CopyPasteStrategy
    {
        public abstract string GetSelectedData();

        public abstract void SetData(string textData);

        private DataGrid _dataGrid;
        public DataGrid dataGrid
        {
            get { return _dataGrid; }
            set { _dataGrid = value; }
        }

        public CopyPasteStrategy(DataGrid dataGrid)
        {
            this.dataGrid = dataGrid;
        }

        /// <summary>
        /// Both Copy and Paste need the key event that triggered them, because ClipboardHelper
        /// replays it on its text box.
        /// </summary>
        public virtual void Copy(KeyEventArgs e)
        {
            string clipboardText = GetSelectedData();
            ClipboardHelper.SetData(e, clipboardText);
        }

        public virtual void Paste(KeyEventArgs e)
        {
            string clipboardText = ClipboardHelper.GetData(e);
            SetData(clipboardText);
        }
    }

    public class CopyPasteFlatStrategy<T> : CopyPasteStrategy where T : class,new()
    {
        public CopyPasteFlatStrategy(DataGrid dataGrid)
            : base(dataGrid)
        {
            // Headers are left out so that copied text contains only data rows, matching what
            // SetData reads back.
            dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
        }

        public override string GetSelectedData()
        {
            if (dataGrid.ItemsSource == null)
                return string.Empty;

            List<string> rows = new List<string>();
            List<string> cols = new List<string>();

            foreach (T item in dataGrid.SelectedItems)
            {
                cols = new List<string>();

                // Columns are visited in the grid's display order, so the position of each
                // tab-separated value maps to a column index.
                foreach (DataGridColumn column in dataGrid.Columns)
                {
                    // Brings the cell into view before its content is read.
                    dataGrid.ScrollIntoView(item, column);
                    // GetCellText returns null for a cell without a TextBlock, and string.Join
                    // writes that as an empty field, which keeps later values in their columns.
                    cols.Add(column.GetCellText(item));
                }

                rows.Add(string.Join("\t", cols.ToArray()));
            }

            // Rows are joined with a bare carriage return, which SetData splits on.
            return string.Join("\r", rows.ToArray());
        }

        public override void SetData(string textData)
        {
            // Lines may end with \r, \n or \r\n; the blank entries between \r and \n are dropped.
            List<string> rowDatas = textData.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (string.IsNullOrEmpty(textData) || rowDatas.Count == 0)
                return;

            // Lines are matched to the selected items in SelectedItems order. Extra selected rows
            // beyond the number of lines are left untouched.
            List<T> selectedEnties = dataGrid.SelectedItems.Cast<T>().ToList();
            int i = 0;
            foreach (T item in selectedEnties)
            {
                if (i >= rowDatas.Count)
                    break;
                CopyToEntity(dataGrid, item, rowDatas[i]);
                i++; 
            }

            // New rows go right after the last selected row. For example, if that row is at index
            // 3 and two lines remain, they are inserted at 4 and 5.
            int index = dataGrid.GetLastSelectdIndex<T>();
            bool restNeedCopy = rowDatas.Count > selectedEnties.Count;
            if (restNeedCopy)
            {
                // i is where the unmatched lines begin, because the loop above stopped after using
                // one line per selected item.
                for (int j = i; j < rowDatas.Count; j++)
                {
                    T entry=new T();
                    dataGrid.AddEntity(entry, ++index); 
                    CopyToEntity(dataGrid, entry, rowDatas[j]);
                }
            }


 
        }

        protected void CopyToEntity(DataGrid dataGrid, T entity, string textValues)
        {
            List<string> values = textValues.Split('\t').ToList();
            // Surplus values and surplus columns are ignored. For example, 5 values on a 3-column
            // grid write only the first 3.
            int maxColCount = System.Math.Min(dataGrid.Columns.Count, values.Count);
            for (int i = 0; i < maxColCount; i++)
            {
                string value = values[i];
                DataGridColumn column = dataGrid.Columns[i];
                // A read-only column still uses up its value by position, so the next value lands
                // in the next column.
                if (column.IsReadOnly)
                    continue;

                dataGrid.ScrollIntoView(entity, column);
                // Only TextBlock cell content is written. Other cell content is skipped.
                TextBlock textBlock = column.GetCellTextBlock(entity);
                if (textBlock != null)
                    textBlock.Text = value;
            }
            
            // The clamp picks column 0 when no columns are frozen, and the last frozen column
            // otherwise. For example, FrozenColumnCount 2 gives column 1.
            if (dataGrid.Columns.Count > 0)
                dataGrid.ScrollIntoView(entity, dataGrid.Columns[System.Math.Max(dataGrid.FrozenColumnCount - 1, 0)]);//used to completely refresh current row
        }
    }
}
