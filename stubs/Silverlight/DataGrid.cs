// Stand-in for the Silverlight SDK's DataGrid (System.Windows.Controls.Data.dll): columns, selection and cell editing.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public enum DataGridClipboardCopyMode { None, ExcludeHeader, IncludeHeader }

    public enum DataGridEditingUnit { Cell, Row }

    public class DataGridRowEventArgs : EventArgs
    {
    }

    public class DataGridCellEditEndedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A column bound to one public property of the row type.
    /// </summary>
    public class DataGridColumn
    {
        readonly DataGrid grid;
        readonly PropertyInfo property;

        internal DataGridColumn(DataGrid grid, PropertyInfo property)
        {
            this.grid = grid;
            this.property = property;
            IsReadOnly = property.GetSetMethod() == null;
        }

        internal string Header
        {
            get { return property.Name; }
        }

        public bool IsReadOnly { get; set; }

        public Visibility Visibility { get; set; }

        public int DisplayIndex
        {
            get { return grid.Columns.IndexOf(this); }
        }

        /// <summary>
        /// The edit TextBox of the cell being edited, otherwise a TextBlock bound to the row's
        /// property; null for an item that is not a row of the grid.
        /// </summary>
        public FrameworkElement GetCellContent(object item)
        {
            if (grid.EditBox != null && grid.EditItem == item && grid.EditColumn == this) return grid.EditBox;
            return grid.Items.Contains(item) ? new TextBlock { Column = this, Item = item } : null;
        }

        internal string Read(object item)
        {
            return Convert.ToString(property.GetValue(item, null), CultureInfo.CurrentCulture) ?? "";
        }

        internal void Write(object item, string text)
        {
            property.SetValue(item, Convert.ChangeType(text, property.PropertyType, CultureInfo.CurrentCulture), null);
        }
    }

    public class DataGrid : Control
    {
        IEnumerable itemsSource;
        readonly List<object> selected = new List<object>();
        readonly ObservableCollection<DataGridColumn> columns = new ObservableCollection<DataGridColumn>();
        DataGridColumn currentColumn;

        internal TextBox EditBox;
        internal object EditItem;
        internal DataGridColumn EditColumn;
        internal string EditError;
        string failedText;

        public event EventHandler<DataGridRowEventArgs> LoadingRow;
        public event EventHandler<DataGridRowEventArgs> UnloadingRow;
        public event EventHandler<DataGridCellEditEndedEventArgs> CellEditEnded;

        public ObservableCollection<DataGridColumn> Columns
        {
            get { return columns; }
        }

        public int FrozenColumnCount { get; set; }

        public DataGridClipboardCopyMode ClipboardCopyMode { get; set; }

        internal List<object> Items
        {
            get { return itemsSource == null ? new List<object>() : itemsSource.Cast<object>().ToList(); }
        }

        /// <summary>
        /// Generates a column for each public property of the item type, in declaration order,
        /// and loads a row for each item.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                CancelEdit(DataGridEditingUnit.Cell);
                if (itemsSource is INotifyCollectionChanged) ((INotifyCollectionChanged)itemsSource).CollectionChanged -= ItemsChanged;
                itemsSource = value;
                selected.Clear();
                if (value is INotifyCollectionChanged) ((INotifyCollectionChanged)value).CollectionChanged += ItemsChanged;

                Type enumerable = value == null ? null : value.GetType().GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
                if (columns.Count == 0 && enumerable != null)
                {
                    foreach (PropertyInfo property in enumerable.GetGenericArguments()[0].GetProperties())
                    {
                        columns.Add(new DataGridColumn(this, property));
                    }
                }
                foreach (object item in Items) RaiseRow(LoadingRow);
            }
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            List<object> items = Items;
            if (EditBox != null && !items.Contains(EditItem)) CancelEdit(DataGridEditingUnit.Cell);
            selected.RemoveAll(item => !items.Contains(item));
            foreach (object item in e.OldItems ?? new object[0]) RaiseRow(UnloadingRow);
            foreach (object item in e.NewItems ?? new object[0]) RaiseRow(LoadingRow);
        }

        void RaiseRow(EventHandler<DataGridRowEventArgs> handler)
        {
            if (handler != null) handler(this, new DataGridRowEventArgs());
        }

        public IList SelectedItems
        {
            get { return selected; }
        }

        /// <summary>
        /// The first selected row, which is also the row of the current cell. Changing it ends the
        /// edit first, and stays put when the edit cannot be committed.
        /// </summary>
        public object SelectedItem
        {
            get { return selected.Count > 0 ? selected[0] : null; }
            set
            {
                if ((selected.Count <= 1 && value == SelectedItem) || !CommitEdit()) return;
                selected.Clear();
                if (value != null && Items.Contains(value)) selected.Add(value);
            }
        }

        public int SelectedIndex
        {
            get { return SelectedItem == null ? -1 : Items.IndexOf(SelectedItem); }
            set
            {
                List<object> items = Items;
                SelectedItem = value >= 0 && value < items.Count ? items[value] : null;
            }
        }

        public DataGridColumn CurrentColumn
        {
            get { return currentColumn; }
            set
            {
                if (value != currentColumn && CommitEdit()) currentColumn = value;
            }
        }

        public void ScrollIntoView(object item, DataGridColumn column)
        {
            // There is no viewport to move.
        }

        /// <summary>
        /// Edits the current cell of the selected row in a TextBox that holds the cell's text,
        /// and moves focus into it.
        /// </summary>
        public bool BeginEdit()
        {
            if (EditBox != null) return true;
            if (SelectedItem == null || currentColumn == null || currentColumn.IsReadOnly || currentColumn.Visibility == Visibility.Collapsed) return false;

            EditItem = SelectedItem;
            EditColumn = currentColumn;
            EditError = null;
            EditBox = new TextBox { Text = currentColumn.Read(EditItem) };
            EditBox.SelectAll();
            RaiseGotFocus(EditBox);
            return true;
        }

        public bool CancelEdit(DataGridEditingUnit editingUnit)
        {
            if (EditBox != null) EndEdit();
            return true;
        }

        /// <summary>
        /// Writes the edited text to the property. A setter that throws keeps the cell in edit
        /// with the innermost exception's message as its validation error, which stands until the
        /// text changes.
        /// </summary>
        internal bool CommitEdit()
        {
            if (EditBox == null) return true;
            if (EditError != null && EditBox.Text == failedText) return false;
            try
            {
                EditColumn.Write(EditItem, EditBox.Text);
            }
            catch (Exception ex)
            {
                while (ex.InnerException != null) ex = ex.InnerException;
                EditError = ex.Message;
                failedText = EditBox.Text;
                return false;
            }
            EndEdit();
            return true;
        }

        void EndEdit()
        {
            EditBox = null;
            EditError = null;
            if (CellEditEnded != null) CellEditEnded(this, new DataGridCellEditEndedEventArgs());
        }

        /// <summary>
        /// Adds a row to the selection, as a Ctrl+click does.
        /// </summary>
        internal void AddToSelection(object item)
        {
            if (CommitEdit() && !selected.Contains(item)) selected.Add(item);
        }

        /// <summary>
        /// A focused grid with rows and no current cell makes its first cell current.
        /// </summary>
        internal void Focus()
        {
            if (currentColumn != null || columns.Count == 0 || Items.Count == 0) return;
            currentColumn = columns[0];
            if (SelectedItem == null) SelectedIndex = 0;
        }

        /// <summary>
        /// The grid's own keys, handled before its KeyDown event.
        /// </summary>
        internal void OnKeyDown(KeyEventArgs e)
        {
            int step = e.Key == Key.Up || e.Key == Key.Left ? -1 : 1;
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                int row = SelectedIndex + step;
                if (row >= 0 && row < Items.Count) SelectedIndex = row;
            }
            else if ((e.Key == Key.Left || e.Key == Key.Right) && currentColumn != null)
            {
                int column = currentColumn.DisplayIndex + step;
                if (column >= 0 && column < columns.Count) CurrentColumn = columns[column];
            }
            else if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                CommitEdit();
            }
            else if (e.Key == Key.Escape)
            {
                CancelEdit(DataGridEditingUnit.Cell);
            }
        }
    }
}
