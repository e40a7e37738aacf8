/*
 * Provides tab- and line-separated text copy and paste for a WPF DataGrid whose items are of type
 * T, plus helpers that reach the innermost exception. Copy walks each selected item and each
 * column, reads the cell text through DataGridExtender, joins cells with tabs and joins rows with
 * carriage returns. Paste splits the text into lines and writes each line into one selected item,
 * in selection order. Lines left over become new T items inserted after the last selected index.
 * Values are written into each cell's TextBlock rather than into item properties, so every cell is
 * scrolled into view before it is read or written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Mirovik.Pelvodex.Excelbehavior
{
    public static class ExceptionHelper
    {

        /// <summary>
        /// Recurses down to the innermost InnerException and returns its message; a null exception
        /// yields an empty string.
        /// </summary>
        public static string GetMessage(this Exception e)
        {
            if (e == null)
            {
                return string.Empty;
            }

            return e.InnerException == null ? e.Message : GetMessage(e.InnerException);
        }

        /// <summary>
        /// Uses the same recursion as GetMessage, returning the stack trace of the innermost
        /// exception.
        /// </summary>
        public static string GetStackTrace(this Exception e)
        {
            if (e == null)
            {
                return string.Empty;
            }

            return e.InnerException == null ? e.StackTrace : GetStackTrace(e.InnerException);
        }
    }
    /// <summary>
    /// T needs a parameterless constructor because paste creates a new T for each extra line.
    /// </summary>
    public class CopyPasteFlatStrategy<T>:CopyPasteStrategy where T:class,new()
    {
        public CopyPasteFlatStrategy(DataGrid dataGrid) : base(dataGrid)
        {
            // Excludes headers, so the grid's built-in clipboard copy produces only cell values.
            dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
        }

        public override string GetSelectedData()
        {
            if (dataGrid.ItemsSource == null) return string.Empty;

            //result =  SelectedRow1Value1 SelectedRow1Value2 SelectedRow1Value3 \r  SelectedRow2Value1 SelectedRow2Value2 SelectedRow2Value3 \r
            List<String> result = new List<string>();
            List<String> row = new List<string>();
            // Every selected item must be a T, because foreach casts each one.
            foreach (T item in dataGrid.SelectedItems)
            {
                row = new List<string>();
                foreach (var column in dataGrid.Columns)
                {
                    // The cell is scrolled into view before its text is read, in the same way
                    // CopyToEntity does before writing.
                    dataGrid.ScrollIntoView(item, column);
                    row.Add(DataGridExtender.GetCellText(column, item));
                }
                result.Add(string.Join("\t", row.ToArray()));
            }

            // Example: two selected items whose cells are a,b and c,d give "a\tb\rc\td", with no
            // trailing separator.
            return string.Join("\r", result.ToArray());
        }

        public override void SetData(string textData)
        {
            //textData = SelectedRow1Value1 SelectedRow1Value2 SelectedRow1Value3 \r  SelectedRow2Value1 SelectedRow2Value2 SelectedRow2Value3 \r
            var rowValues = textData.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            // Lines may end with \r, \n or \r\n. Blank lines were dropped by the split, so they
            // neither update nor add rows.
            if (string.IsNullOrEmpty(textData) || rowValues.Count == 0)
            {
                return;
            }

            // Snapshots the selection so that its count is fixed before any rows are appended
            // below.
            var selectedItems = dataGrid.SelectedItems.Cast<T>().ToList();

            int i = 0;
            foreach (T item in selectedItems)
            {
                if (i >= rowValues.Count)
                {
                    break;
                }
                // Line i goes to the i-th selected item in selection order; with 3 items selected
                // and 2 lines, only the first 2 items change.
                CopyToEntity(dataGrid, item,rowValues[i]);
                i++;
            }

            // New rows are inserted after this index, each below the previous one through the
            // pre-increment; a last selected index of 4 with two lines remaining puts the rows at
            // 5 and 6.
            var selectedIndex = DataGridExtender.GetLastSelectdIndex<T>(dataGrid);

            var needAdd = rowValues.Count > selectedItems.Count;
            if (needAdd)
            {
                for (var j = i; j < rowValues.Count; j++)
                {
                    T entity = new T();
                    // The entity is added to the grid before it is filled, because CopyToEntity
                    // writes through the TextBlocks of that row's cells in the grid.
                    DataGridExtender.AddEntity<T>(dataGrid, entity, ++selectedIndex);
                    CopyToEntity(dataGrid, entity, rowValues[j]);
                }
            }
        }
        protected void CopyToEntity(DataGrid dataGrid, T entity, string textValues)
        {
            //textdValues = t1 t2 t3
            //或 textValues = t1 t2
            //或 textValues = t1

            //dataGrid.Columns = c1 c2 c3
            var rowValues = textValues.Split('\t').ToList();
            // Extra values and extra columns are ignored; the line "a\tb" on a three-column grid
            // fills only the first two columns.
            var min = Math.Min(dataGrid.Columns.Count, rowValues.Count);

            for (var i = 0; i < min; i++)
            {
                string s = rowValues[i];
                var column = dataGrid.Columns[i];

                // A read-only column keeps its value but still uses up its tab-separated slot, so
                // later values stay aligned with their columns.
                if (column.IsReadOnly)
                {
                    continue;
                }
                //TextBlock控件读写
                // Scrolled into view first, since an unrealized cell has no TextBlock.
                dataGrid.ScrollIntoView(entity, column);
                var txtBlock = DataGridExtender.GetCellTextBlock(column, entity);

                // A null TextBlock leaves that cell unchanged.
                if (txtBlock != null)
                    txtBlock.Text = s;
            }
            // The writes scrolled across the columns, so this brings the row's last frozen column
            // back into view.
            if (dataGrid.FrozenColumnCount > 0)
                dataGrid.ScrollIntoView(entity, dataGrid.Columns[dataGrid.FrozenColumnCount - 1]);
        }
    }
}
