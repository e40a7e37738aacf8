/*
 * Gives a DataGrid spreadsheet-like editing. UseExtender wires handlers for keys, focus, end of
 * edit and row loading, and stores per-grid settings in a static dictionary that every handler and
 * helper reads. Those settings are the copy/paste strategy, the numbering field, the add and
 * delete flags, and the change callback. Copy and paste keys go to the strategy, while Insert, F8
 * and Delete add or remove rows and raise RowsChanged. Any other typed key is kept in the grid's
 * Tag, starts editing, and is written into the editor TextBox when focus arrives. The dictionary
 * entry is removed on Unloaded and put back on Loaded, and the handlers assume it exists.
 */
using System.Windows.Input;
using System.Windows.Controls;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Excelbehavior
{
    /// <summary>
    /// Type is set to "Add" or "Delete" by the helpers in this file.
    /// </summary>
    public class EntityChangedEventArgs : EventArgs
    {
        public IList<object> ChangedEntities { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Holds one grid's settings from UseExtender and invokes the optional change callback.
    /// </summary>
    public class DataGridExtenderInfo
    { 
        public string AutoIncreaseField { get; set; }

        public CopyPasteStrategy CopyPasteStrategy { get; set; }

        public Action<DataGrid, EntityChangedEventArgs> RowsChanged { get; set; }

        public bool Addable { get; set; }

        public bool Deleteable { get; set; }

        public void RaiseRowChangedEvent(DataGrid dataGrid, EntityChangedEventArgs args)
        {
            if (RowsChanged != null)
                RowsChanged(dataGrid, args);
        }
    }

    public static class DataGridExtender
    {
        /// <summary>
        /// Keys that move around or modify other keys, and that must not start cell editing.
        /// </summary>
        static List<Key> NavigationKeyList;
        static DataGridExtender()
        {
            NavigationKeyList = new List<Key>()
            {
                Key.Escape,
                Key.Enter,
                Key.Down,
                Key.Up,
                Key.Left,
                Key.Right,
                Key.Tab,
                Key.Shift,
                Key.Ctrl,
                Key.Alt
            };
        }

        public static string ShortCutKey = "快捷键  Insert:增加新行   Delete:删除当前行   F8:增加5行   Ctrl+左键单击:选择多行   Ctrl+C:复制   Ctrl+V:粘贴";

        /// <summary>
        /// Keyed by grid instance; entries are removed when the grid unloads and put back when it
        /// loads again.
        /// </summary>
        static Dictionary<DataGrid, DataGridExtenderInfo> ExtenderInfo = new Dictionary<DataGrid, DataGridExtenderInfo>();

        /// <summary>
        /// Call this once per grid, since Dictionary.Add throws for a grid that is already
        /// registered. T must match the element type of the grid's ObservableCollection.
        /// </summary>
        public static void UseExtender<T>(this DataGrid dataGrid, string autoIncreaseField = "", bool useXmlCopy = true, Action<DataGrid, EntityChangedEventArgs> rowsChanged = null, bool addable = true, bool deleteable = true) where T : class, new()
        {
            dataGrid.KeyDown += KeyDownHandler<T>;
            dataGrid.GotFocus += GotFocusHandler<RoutedEventArgs>;
            dataGrid.CellEditEnded += EditEndedHandler<DataGridCellEditEndedEventArgs>;
            dataGrid.LoadingRow += ChangeRowCollectionHandler<T>;
            dataGrid.UnloadingRow += ChangeRowCollectionHandler<T>;

            // XML copy is the default and keeps whole objects. Flat copy moves only visible cell
            // text.
            CopyPasteStrategy copyPasteStrategy = useXmlCopy ? new CopyPasteXmlStrategy<T>(dataGrid) : new CopyPasteFlatStrategy<T>(dataGrid);

            DataGridExtenderInfo info = new DataGridExtenderInfo
            {
                AutoIncreaseField = autoIncreaseField,
                CopyPasteStrategy = copyPasteStrategy,
                RowsChanged = rowsChanged,
                Addable = addable,
                Deleteable = deleteable
            };
            ExtenderInfo.Add(dataGrid, info);

            dataGrid.Unloaded += UnloadedHandler;
            // The indexer assignment re-registers the same info object after an unload without a
            // duplicate-key error.
            dataGrid.Loaded += (sender, e) => ExtenderInfo[dataGrid] = info;
        }

        public static T AddEntity<T>(this DataGrid dataGrid) where T : class, new()
        {
            // The parameterless form always repeats the selected row, or the last row when nothing
            // is selected.
            return dataGrid.AddEntity<T>(true);
        }

        /// <summary>
        /// Even when Addable is false, the entity is still selected and an "Add" event is still
        /// raised.
        /// </summary>
        public static void AddEntity<T>(this DataGrid dataGrid, T entity, int index = -1) where T : class, new()
        {
            ObservableCollection<T> datasource = dataGrid.GetDataSource<T>();
            if (ExtenderInfo[dataGrid].Addable)
            {
                // An index below 0 or past the end appends. For example, with Count 3 and index 5
                // the entity goes in at position 3.
                datasource.Insert((index < 0 || index >datasource.Count) ? datasource.Count : index, entity);
            }
            dataGrid.SelectedItem = entity;

            ExtenderInfo[dataGrid].RaiseRowChangedEvent(dataGrid, new EntityChangedEventArgs
                {
                    ChangedEntities = new List<object> { entity },
                    Type = "Add"
                });
        }

        /// <param name="repeatSelectedRow">true:如果选择的最后一行数据，就重复选择行数据创建一个新行，false：直接创建一个新行</param>
        public static T AddEntity<T>(this DataGrid dataGrid, bool repeatSelectedRow) where T : class, new()
        {
            ObservableCollection<T> datasource = dataGrid.GetDataSource<T>();
            
            T entry;
            // When rows exist and repeating is requested, the new row is a copy of the selected
            // row, or of the last row when nothing is selected. Otherwise it is a fresh T.
            if(datasource.Count!=0&&repeatSelectedRow!=false)
            {
                var selectedItem = dataGrid.SelectedItem as T;
                if (selectedItem == null) 
                    selectedItem = datasource[datasource.Count - 1];
                entry = selectedItem.Copy<T>();
            }
            else
                entry = new T();

            if (ExtenderInfo[dataGrid].Addable)
            {
                datasource.Add(entry);
            }

            ExtenderInfo[dataGrid].RaiseRowChangedEvent(dataGrid, new EntityChangedEventArgs
            {
                ChangedEntities = new List<object> { entry },
                Type = "Add"
            });

            dataGrid.SelectedItem = entry;

            return entry;
        }
        public static void DeleteEntity<T>(this DataGrid dataGrid) where T : class, new()
        {
            T entity = dataGrid.SelectedItem as T;
            ObservableCollection<T> datasource = dataGrid.GetDataSource<T>();

            // With no selection or an empty source, nothing is removed and no event is raised.
            if (entity == null||datasource==null||datasource.Count==0)
                return;

            if (ExtenderInfo[dataGrid].Deleteable)
            {
                datasource.Remove(entity);
            }
            
            ExtenderInfo[dataGrid].RaiseRowChangedEvent(dataGrid, new EntityChangedEventArgs
            {
                ChangedEntities = new List<object> { entity },
                Type = "Delete"
            });
        }

        public static string GetCellText(this DataGridColumn column, object item)
        {
            TextBlock textBlock = column.GetCellTextBlock(item);
            return textBlock != null ? textBlock.Text : null;
        }

        public static TextBlock GetCellTextBlock(this DataGridColumn column, object item)
        {
            return column.GetCellItem<TextBlock>(item);
        }

        /// <summary>
        /// Returns the cell content itself when it is a T. Otherwise it looks for the first direct
        /// child of a Panel whose exact type is T, so subclasses of T are not matched.
        /// </summary>
        public static T GetCellItem<T>(this DataGridColumn column, object item) where T : class
        {
            if (item == null)
                return default(T);

            T cellItem = column.GetCellContent(item) as T;
            if (cellItem == null)
            {
                Panel panel = column.GetCellContent(item) as Panel;
                if (panel != null)
                {
                    cellItem = panel.Children.Where(child => child.GetType() == typeof(T)).FirstOrDefault() as T;
                }
            }
            return cellItem;
        }

        static void KeyDownHandler<T>(object sender, KeyEventArgs e) where T : class, new()
        {
            DataGrid dataGrid = sender as DataGrid;
            // Key events that bubble up from editing controls inside the grid are ignored. Only
            // keys aimed at the grid itself act here.
            if (dataGrid != e.OriginalSource)
                return;

            var copyPasteStrategy = ExtenderInfo[dataGrid].CopyPasteStrategy;

            // Either Control or the Windows key counts as the modifier for copy and paste.
            if (e.Key == Key.C && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows))
            {
                copyPasteStrategy.Copy(e);
            }
            else if (e.Key == Key.V && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows))
            {
                copyPasteStrategy.Paste(e);
            }
            else if (e.Key == Key.Insert)
            {
                dataGrid.AddEntity<T>();
            }
            else if (e.Key == Key.F8)
            {
                // F8 asks TryMultiTimes to run AddEntity 5 times, which gives the "add 5 rows"
                // shortcut.
                ObjectHelper.TryMultiTimes(5, () => dataGrid.AddEntity<T>());
            }
            else if (e.Key == Key.Delete)
            {
                dataGrid.DeleteEntity<T>();
            }
            else
            {
                // A typed key starts editing only when no character is pending in Tag and the
                // current column is editable. Tag then holds that character until editing ends.
                if (dataGrid.Tag == null && !IsNavigationKey(e) && dataGrid.CurrentColumn != null && !dataGrid.CurrentColumn.IsReadOnly)
                {
                    bool upper = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
                    // Only Shift decides the case. Caps Lock is not consulted.
                    string key = ((char)e.PlatformKeyCode).ToString();
                    key = upper ? key.ToUpper() : key.ToLower();
                    dataGrid.Tag = key;
                    dataGrid.BeginEdit();
                }
            }   
        }

        static bool IsNavigationKey(KeyEventArgs e)
        {
            return NavigationKeyList.Contains(e.Key);
        }

        /// <summary>
        /// Delivers the character held in Tag to the editor TextBox once it gets focus, so the key
        /// that started editing is not lost.
        /// </summary>
        static void GotFocusHandler<TEventArgs>(object sender, TEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid.Tag != null)
            {
                var textBox = dataGrid.CurrentColumn.GetCellItem<TextBox>(dataGrid.SelectedItem);
                if (textBox != null)
                {
                    textBox.Text = dataGrid.Tag.ToString();
                    // The caret goes after the single inserted character, so typing continues from
                    // there.
                    textBox.SelectionStart = 1;
                }
            }
        }

        static void EditEndedHandler<TEventArgs>(object sender, TEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            // Clearing Tag lets the next typed key start a new edit.
            dataGrid.Tag = null;
        }
        /// <summary>
        /// Renumbers the AutoIncreaseField from 1 each time a row loads or unloads. The value is
        /// cast to byte, so numbering wraps: row 256 gets 0.
        /// </summary>
        static void ChangeRowCollectionHandler<T>(object sender, DataGridRowEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            // If ItemsSource is not an ObservableCollection<T>, no numbering happens.
            var datasource = dataGrid.ItemsSource as ObservableCollection<T>;
            string propertyName = ExtenderInfo[dataGrid].AutoIncreaseField;
            if (!string.IsNullOrEmpty(propertyName) && datasource != null)
            {
                for (int i = 0; i < datasource.Count; i++)
                {
                    datasource[i].SetProperty(propertyName, (byte)(i + 1));
                }
            }
        }

        static void UnloadedHandler(object sender, RoutedEventArgs e)
        {
            ExtenderInfo.Remove((DataGrid)sender);
        }

        public static ObservableCollection<T> GetDataSource<T>(this DataGrid dataGrid) where T : class, new()
        {
            // A grid without a source gets an empty ObservableCollection<T>, so add helpers can
            // work on it. A source of another type yields null.
            if (dataGrid.ItemsSource == null)
            {
                ObservableCollection<T> observableCollection = new ObservableCollection<T>();
                dataGrid.ItemsSource = observableCollection;

            }
            return dataGrid.ItemsSource as ObservableCollection<T>;
        }

        /// <summary>
        /// Finds the position in the data source of the last entry in SelectedItems, which need not
        /// be the highest selected row. It returns 0 when nothing is selected and the source count
        /// when the item is not found. Matching is by reference.
        /// </summary>
        public static int GetLastSelectdIndex<T>(this DataGrid dataGrid) where T : class, new()
        {
            int index = 0;
            if(dataGrid.SelectedItems!=null && dataGrid.SelectedItems.Count > 0)
            {
                var entity = dataGrid.SelectedItems[dataGrid.SelectedItems.Count-1];
                foreach(T item in dataGrid.GetDataSource<T>())
                {
                    if (item == entity)
                        break;

                    index++;
                }
            }
            return index;
        }
    }
}
