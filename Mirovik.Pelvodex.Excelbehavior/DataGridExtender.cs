/*
 * Adds spreadsheet-style editing to a DataGrid: UseExtender attaches static handlers to the grid's
 * key, focus, edit and row events and stores the grid's options in a static dictionary that every
 * handler reads back by grid. Key-up shortcuts add, insert or delete rows and move the edit cell
 * on Tab or Enter, appending a row after the last editable cell of the last row. Key-down sends
 * Ctrl+C and Ctrl+V to the chosen copy-paste strategy. Key-down also stores a printable key,
 * pressed while the grid itself has focus, in the grid's Tag; editing then begins and the focus
 * handler writes that character into the cell's TextBox. The Tag is cleared when the cell edit
 * ends. Row loading and unloading renumber the optional auto-increment field, and new rows are
 * selected for editing on a later dispatcher tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Mirovik.Pelvodex.Excelbehavior
{
    public static class DataGridExtender
    {
        #region 私有变量

        /// <summary>
        /// Keys that never start a typed edit in KeyDownHandler. Enter, Tab and the arrows move
        /// between cells instead, and Add and Subtract are listed because KeyUpHandler uses them to
        /// add and delete rows.
        /// </summary>
        private static List<Key> NavigationKeyList = new List<Key>() { Key.Escape, Key.Enter, Key.Down, Key.Up, Key.Left, Key.Right, Key.Tab, Key.Shift, Key.Ctrl, Key.Alt, Key.CapsLock, Key.Add, Key.Subtract };

        /// <summary>
        /// Display text listing the shortcuts; no handler here reads it, so changing a shortcut
        /// does not change this text.
        /// </summary>
        public static string ShortCutKey = "快捷键  Insert:增加新行   Delete:删除当前行   F8:增加5行   Ctrl+左键单击:选择多行   Ctrl+C:复制   Ctrl+V:粘贴";

        /// <summary>
        /// Per-grid options that every handler looks up by its sender grid. An entry exists from
        /// UseExtender until the grid unloads and is put back on each Loaded.
        /// </summary>
        private static Dictionary<DataGrid, DataGridExtenderInfo> ExtenderInfo=new Dictionary<DataGrid, DataGridExtenderInfo>();

        #endregion

        #region 扩展Datagrid功能

        /// <summary>
        /// 使DataGrid增加快捷功能
        /// </summary>
        /// <typeparam name="T">DataGrid集合元素类型</typeparam>
        /// <param name="dataGrid"></param>
        /// <param name="autoIncreaseField">在此字段输入DataGrid集合元素中自动变化(1,2,3,...)的字段，集合元素变化时此字段自动变化</param>
        /// <param name="rowsChanged">DataGrid中某行被删除取代事件</param>
        /// <param name="useXmlCopy">是否使用Xml粘贴</param>
        public static void UseExtender<T>(this DataGrid dataGrid, string autoIncreaseField = "",bool useXmlCopy=true,
                                          Action<DataGrid,EntityChangedEventArgs> rowsChanged = null,bool addable=true,bool deleteable=true,
                                          bool useEnterNavigation=true,IEnumerable<string> copyPropertyList=null) where T : class, new()
        {
            // The generic handlers are bound with the element type T, so KeyUp can create and copy
            // rows of that type.
            dataGrid.KeyDown += KeyDownHandler<T>;
            dataGrid.KeyUp += KeyUpHandler<T>;
            dataGrid.GotFocus += GotFocusHandler;
            dataGrid.CellEditEnded += EditEndedHandler;
            dataGrid.LoadingRow += ChangeRowCollectionHandler<T>;
            dataGrid.UnloadingRow += ChangeRowCollectionHandler<T>;

            // When an auto-increment field is named, one more leading column is frozen; nothing
            // here tells the grid which column holds that field.
            if (!string.IsNullOrEmpty(autoIncreaseField))
            {
                dataGrid.FrozenColumnCount += 1;
            }

            // useXmlCopy picks which copy-paste strategy KeyDownHandler calls on Ctrl+C and
            // Ctrl+V; both are built for this grid.
            CopyPasteStrategy copyPasteStrategy = useXmlCopy ? new CopyPasteXmlStrategy<T>(dataGrid) : new CopyPasteFlatStrategy<T>(dataGrid);
            DataGridExtenderInfo info = new DataGridExtenderInfo() { AutoIncreaseField=autoIncreaseField, CopyPasteStrategy=copyPasteStrategy,
            RowsChanged=rowsChanged,Addable=addable,Deleteable=deleteable,UseEnterNavigation=useEnterNavigation,CopyPropertyList=copyPropertyList};
            // Dictionary.Add throws ArgumentException if UseExtender runs twice for the same grid,
            // so each grid can be extended only once.
            ExtenderInfo.Add(dataGrid, info);

            dataGrid.Unloaded += UnloadedHandler;
            // The indexer overwrites rather than throws, so Loaded restores the same info object
            // whether or not Unloaded removed it first.
            dataGrid.Loaded += (sender, e) => ExtenderInfo[dataGrid] = info;
        }

        /// <summary>
        /// 增删单元格时使单元格随指定的Entity自动滚动以适应DataGrid
        /// </summary>
        /// <param name="dataGrid"></param>
        /// <param name="entity"></param>
        public static void ScrolToFirstColumn(this DataGrid dataGrid, object entity)
        {
            DispatcherTimer timer = new DispatcherTimer();
            // 100 ticks is 10 microseconds, so the tick runs as soon as the dispatcher is free,
            // after the current key handler and the collection change it caused have finished.
            timer.Interval = TimeSpan.FromTicks(100);
            bool success = false;

            timer.Tick += (o, e) =>
            {
                // The success flag and Stop make the selection run only once per call.
                if (!success)
                {
                    dataGrid.SelectedItem = entity;
                    // With Columns[0] current, NextCellToEdit starts its search at that column's
                    // DisplayIndex plus one. For example, with display indexes 0 to 3 and column 1
                    // read-only, editing lands on column 2.
                    dataGrid.CurrentColumn = dataGrid.Columns[0];
                    dataGrid.NextCellToEdit();
                    success = true;
                    timer.Stop();
                }
            };
            timer.Start();
        }

        #endregion

        #region 增删单元格


        /// <summary>
        /// 为DataGrid增加新行
        /// </summary>
        /// <typeparam name="T">DataGrid集合元素类型</typeparam>
        /// <param name="dataGrid"></param>
        /// <returns>新增加的实体</returns>
        public static T AddEntity<T>(this DataGrid dataGrid) where T : class, new()
        {
            // Passing true makes this overload copy the selected row, or the last row, into the
            // new entity.
            return dataGrid.AddEntity<T>(repeatSelectedRow: true);
        }

        /// <summary>
        /// 为DataGrid指定行和列插入已有实体
        /// </summary>
        /// <typeparam name="T">DataGrid集合元素类型</typeparam>
        /// <param name="entity">插入的实体</param>
        /// <param name="dataGrid"></param>
        /// <param name="index">要插入的行</param>
        public static void AddEntity<T>(this DataGrid dataGrid, T entity, int index = -1) where T : class, new()
        {
            ObservableCollection<T> dataSource = dataGrid.GetDataSource<T>();

            if (ExtenderInfo[dataGrid].Addable)
            {
                // Out-of-range indexes append. With 4 rows, index -1 or 7 inserts at 4, while
                // index 2 puts the entity before the current third row.
                dataSource.Insert((index < 0 || index > dataSource.Count) ? dataSource.Count : index, entity);
            }

            // Scrolling and the Add event happen whether or not Addable let the entity in.
            dataGrid.ScrolToFirstColumn(entity);

            ExtenderInfo[dataGrid].RaiseRowChangedEvent(dataGrid, new EntityChangedEventArgs() { ChangedEntities = new List<object>() { entity }, Type = "Add" });

        }

        /// <summary>
        /// 为DataGrid增加新行
        /// </summary>
        /// <typeparam name="T">DataGrid集合元素类型</typeparam>
        /// <param name="dataGrid"></param>
        /// <param name="repeatSelectedRow">在集合不为空时是否复制最后一行的属性(复制时除去Id和TypeId)</param>
        /// <returns>新增加的实体</returns>
        public static T AddEntity<T>(this DataGrid dataGrid, bool repeatSelectedRow) where T : class, new()
        {
            // A null copy list becomes empty, so Copy is always given an array.
            IEnumerable<string> copyPropertylist = ExtenderInfo[dataGrid].CopyPropertyList??new List<string>();

            ObservableCollection<T> dataSource = dataGrid.GetDataSource<T>();
            // The copy comes from the selected item when it is a T, otherwise from the last row.
            // An empty collection or repeatSelectedRow false gives a fresh new T().
            T newEntity = dataSource.Count != 0 && repeatSelectedRow != false ? (dataGrid.SelectedItem as T ?? dataSource[dataSource.Count - 1]).Copy<T>(copyPropertylist.ToArray()) : new T();
            
            if (ExtenderInfo[dataGrid].Addable)
            {
                dataSource.Add(newEntity);
            }

            // The event fires before the delayed selection, so a RowsChanged handler sees the new
            // row in the collection (when Addable) but not yet selected.
            ExtenderInfo[dataGrid].RaiseRowChangedEvent(dataGrid, new EntityChangedEventArgs() { ChangedEntities = new List<object>() { newEntity }, Type = "Add" });

            dataGrid.ScrolToFirstColumn(newEntity);

            return newEntity;
        }

        /// <summary>
        /// 删除DataGrid的当前行
        /// </summary>
        /// <param name="dataGrid"></param>
        public static void DeleteCurrentRow(this DataGrid dataGrid)
        {
            var previousEntity = dataGrid.SelectedItem;
            IList dataSource = dataGrid.ItemsSource as IList;

            if (previousEntity == null || dataSource == null || dataSource.Count == 0)
            {
                return;
            }

            // The index is read before removal, while it still refers to the row being deleted.
            int previousIndex = dataGrid.SelectedIndex;

            if (ExtenderInfo[dataGrid].Deleteable)
            {
                dataSource.Remove(previousEntity);
                // Selection moves to the row above: deleting index 3 selects index 2, and deleting
                // index 0 sets -1, which leaves nothing selected.
                dataGrid.SelectedIndex = previousIndex - 1;
            }
            // BeginEdit and the Delete event run whether or not Deleteable allowed the removal;
            // the event carries the entity that was selected.
            dataGrid.BeginEdit();
                
            ExtenderInfo[dataGrid].RaiseRowChangedEvent(dataGrid, new EntityChangedEventArgs() { ChangedEntities = new List<object>() { previousEntity }, Type = "Delete" });


        }

        #endregion

        #region 获取数据表格数据，一般用于数据验证

        /// <summary>
        /// 获取DataGrid某行某列文本用于显示，一般用于过滤器显示错误标签
        /// </summary>
        /// <param name="column">列序号</param>
        /// <returns>行序号</returns>
        public static string GetCellText(this DataGridColumn column, object item)
        {
            TextBlock textblock = column.GetCellTextBlock(item);

            // Null when the cell holds no TextBlock, as when the row has no generated content or
            // the column shows another control.
            return textblock != null ? textblock.Text : null;
        }


        /// <summary>
        /// 获取DataGrid某行某列文本区域
        /// </summary>
        /// <param name="column">列序号</param>
        /// <param name="item">行序号</param>
        /// <returns></returns>
        public static TextBlock GetCellTextBlock(this DataGridColumn column, object item)
        {
            return column.GetCellItem<TextBlock>(item);
        }

        /// <summary>
        /// 获取DataGrid某行某列元素以进行其他操作
        /// </summary>
        /// <typeparam name="T">该行内元素类型</typeparam>
        /// <param name="dataGrid"></param>
        /// <param name="columnIndex">列序号</param>
        /// <param name="item">行序号</param>
        /// <returns>该元素</returns>
        public static T GetCellItem<T>(this DataGridColumn column, object item) where T : class
        {
            // A null item returns null at once, since GetCellContent needs a row item.
            if (item == null)
            {
                return default(T);
            }

            // Content that is itself a T is returned directly. Otherwise a Panel's direct children
            // are searched for the first one whose exact type is T, so subclasses of T and
            // controls nested deeper are not found.
            T cell = column.GetCellContent(item) as T;

            if (cell == null)
            {
                Panel panel = column.GetCellContent(item) as Panel;

                if (panel != null)
                {
                    cell = panel.Children.Where(x => x.GetType() == typeof(T)).FirstOrDefault() as T;
                }
            }

            return cell;
        }


        #endregion

        #region 增加快捷键方便编写代码，数据验证

        /// <summary>
        /// 键盘抬起事件处理函数
        /// </summary>
        /// <typeparam name="T">DataGrid集合元素类型</typeparam>
        /// <param name="e"></param>
        /// <param name="sender"></param>
        private static void KeyUpHandler<T>(object sender, KeyEventArgs e) where T : class, new()
        {
            DataGrid dataGrid = sender as DataGrid;

            // Shortcuts act on key release, after KeyDownHandler and the grid have handled the key
            // press.
            switch (e.Key)
            {
                case Key.F8://快捷键 F8:增加5条新数据

                    int repeat = 5;
                    // F8 adds five rows, each copying the currently selected row through
                    // AddEntity; the pending cell edit is cancelled first, as for Insert.
                    dataGrid.CancelEdit(DataGridEditingUnit.Cell);
                    ObjectHelper.TryMultiTimes(repeat, () => dataGrid.AddEntity<T>());

                    break;

                case Key.Insert://快捷键 Insert:增加一条新数据

                case Key.Add:

                    // Cancelling the cell edit first drops a half-typed value in the current cell
                    // before the new row takes the selection.
                    dataGrid.CancelEdit(DataGridEditingUnit.Cell);

                    dataGrid.AddEntity<T>();

                    break;

                case Key.Delete://快捷键 Delete:删除当前数据

                    // Delete removes the row without cancelling the cell edit, unlike the numpad
                    // Subtract key below.
                    dataGrid.DeleteCurrentRow();

                    break;

                case Key.Subtract:

                    dataGrid.CancelEdit(DataGridEditingUnit.Cell);

                    dataGrid.DeleteCurrentRow();

                    break;

                case Key.Tab://使用Tab或Enter选择单元格

                case Key.Enter:

                    // Navigation is skipped when it is turned off for this grid or when no cell is
                    // current.
                    if (ExtenderInfo[dataGrid].UseEnterNavigation && dataGrid.CurrentColumn != null)
                    {
                        // On the last editable cell of the last row, a row is appended and
                        // ScrolToFirstColumn later moves editing into it. IsLastCell treats
                        // trailing read-only or collapsed columns as already passed.
                        if (dataGrid.IsLastRow() && dataGrid.IsLastCell())
                        {
                            dataGrid.AddEntity<T>();
                        }
                        else if (dataGrid.IsLastCell())
                        {
                            // The grid steps one row down, and NextCellToEdit then wraps from the
                            // last display index to the first editable column.
                            dataGrid.SelectedIndex += 1;
                            dataGrid.NextCellToEdit();
                        }
                        else
                        {
                            dataGrid.NextCellToEdit();
                        }
                    }

                    break;

                case Key.Left:

                case Key.Up:

                case Key.Right:

                case Key.Down:

                    // Arrow keys put the newly current cell into edit mode.
                    dataGrid.BeginEdit();

                    break;

                default:

                    break;
            }
        }

        /// <summary>
        /// 键盘按下事件处理函数
        /// </summary>
        /// <typeparam name="T">DataGrid集合元素类型</typeparam>
        /// <param name="e"></param>
        /// <param name="sender"></param>
        private static void KeyDownHandler<T>(object sender,KeyEventArgs e) where T : class, new()
        {
            DataGrid dataGrid = sender as DataGrid;

            //使用快捷键复制粘贴
            if (dataGrid != e.OriginalSource)
            {
                return;
            }

            CopyPasteStrategy copyPasteStrategy=ExtenderInfo[dataGrid].CopyPasteStrategy;

            // Either Control or the Apple command modifier counts as the copy and paste modifier.
            if (e.Key == Key.C && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (Keyboard.Modifiers & ModifierKeys.Apple) == ModifierKeys.Apple))
            {
                copyPasteStrategy.Copy(e);
            }
            else if (e.Key == Key.V && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (Keyboard.Modifiers & ModifierKeys.Apple) == ModifierKeys.Apple))
            {
                copyPasteStrategy.Paste(e);
            }
            else if (dataGrid.Tag == null && !IsNavigationKey(e) && dataGrid.CurrentColumn != null && dataGrid.CurrentColumn.IsReadOnly == false)
            {
                string keyString;

                if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                {
                    // NumPad0 to NumPad9 report platform codes 96 to 105. Subtracting 96 and
                    // adding 48, the code of '0', gives the digit, so NumPad5's 101 becomes '5'.
                    keyString = (char)(e.PlatformKeyCode - 96 + 48) + "";
                }

                else
                {
                    // Letters report their upper-case code; Shift decides the case, as in the cell.
                    keyString = (char)(e.PlatformKeyCode) + "";
                    keyString = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ? keyString.ToUpper() : keyString.ToLower();
                }

                // The Tag carries the character to GotFocusHandler, which runs when BeginEdit
                // moves focus into the cell's TextBox. Backspace arrives here as \b from its code
                // 8.
                dataGrid.Tag = keyString;

                dataGrid.BeginEdit();
            }

        }

        /// <summary>
        /// 判断输入的键是否为导航键
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private static bool IsNavigationKey(KeyEventArgs e)
        {
            return NavigationKeyList.Contains(e.Key);
        }

        #endregion

        #region 为DataGrid不丢失快捷键输入的字符做准备

        /// <summary>
        /// 获取焦点时按键字符前往单元格
        /// </summary>
        /// <param name="e"></param>
        /// <param name="sender"></param>
        private static void GotFocusHandler<TEventArgs>(object sender, TEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;

            if (dataGrid.Tag != null)
            {
                // The stored key goes to the editing TextBox of the current cell in the selected
                // row.
                TextBox textBox = dataGrid.CurrentColumn.GetCellItem<TextBox>(dataGrid.SelectedItem);

                if(textBox!=null)
                {
                    // A stored \b removes the last character and leaves the caret at the end; an
                    // empty box stays empty.
                    if (dataGrid.Tag.ToString()=="\b")
                    {
                        textBox.Text =textBox.Text.Substring(0,textBox.Text.Length>0?textBox.Text.Length-1:0);
                        textBox.SelectionStart = textBox.Text.Length;
                    }
                    else
                    {
                        // Any other character replaces the whole cell text, as typing over a
                        // spreadsheet cell does, and the caret goes after it.
                        textBox.Text = dataGrid.Tag.ToString();
                        textBox.SelectionStart = 1;
                    }
                }
            }
        }

        /// <summary>
        /// 结束编辑时初始化DataGrid的Tag
        /// </summary>
        /// <typeparam name="TEventArgs"></typeparam>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void EditEndedHandler<TEventArgs>(object sender,TEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            // Clearing the Tag lets KeyDownHandler store the next key, since it stores one only
            // while Tag is null. It also stops GotFocusHandler from writing the same key again.
            dataGrid.Tag = null;
        }

        #endregion

        #region 在DataGrid集合元素发生变化时响应某事件

        /// <summary>
        /// DataGrid集合元素发生 变化时触发
        /// </summary>
        private static void ChangeRowCollectionHandler<T>(object sender, DataGridRowEventArgs e)
        {
            DataGrid dataGrid=sender as DataGrid;

            // Renumbering runs only when ItemsSource is an ObservableCollection<T>; any other
            // source is left untouched.
            ObservableCollection<T> dataSource=dataGrid.ItemsSource as ObservableCollection<T>;
            string autoIncreField = ExtenderInfo[dataGrid].AutoIncreaseField;

            //自动更变指定字段的值
            if (!string.IsNullOrEmpty(autoIncreField) && dataSource != null)
            {
                // The value is written as a byte, as in the Excelbehavior copy, so it wraps to 0 after
                // row 255.
                for (int i = 0; i < dataSource.Count; i++)
                {
                    dataSource[i].SetProperty(autoIncreField, (byte)(i + 1));
                }
            }
        }


        #endregion

        #region 控制Extender

        private static void UnloadedHandler(object sender,RoutedEventArgs e)
        {
            // The entry is removed on Unload and put back by UseExtender's Loaded handler, so a
            // grid taken out of the visual tree and shown again keeps its extender.
            ExtenderInfo.Remove(sender as DataGrid);
        }

        #endregion

        #region 一些重要但不具备通用性的方法

        /// <summary>
        /// 获取DataGrid的集合
        /// </summary>
        /// <typeparam name="T">ItemsSource集合元素类型</typeparam>
        /// <param name="dataGrid"></param>
        /// <returns></returns>
        public static ObservableCollection<T> GetDataSource<T>(this DataGrid dataGrid) where T : class, new()
        {
            //若DataGrid没有绑定集合则创建一个集合并与DataGrid绑定

            if (dataGrid.ItemsSource == null)
            {
                // With nothing bound, an empty collection is bound so that adds work on an unbound
                // grid; a bound source of another type gives null.
                ObservableCollection<T> source = new ObservableCollection<T>();
                dataGrid.ItemsSource = source;
            }

            return dataGrid.ItemsSource as ObservableCollection<T>;
        }

        /// <summary>
        /// 获取DataGrid最后被选中的一行的序列号
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataGrid"></param>
        /// <returns></returns>
        public static int GetLastSelectdIndex<T>(this DataGrid dataGrid) where T : class, new()
        {
            // Returns 0 when nothing is selected, and the row count when the last selected item is
            // not found by reference. With rows A, B, C and C selected last, the loop counts A and
            // B and returns 2.
            int index = 0;

            if (dataGrid.SelectedItems != null && dataGrid.SelectedItems.Count > 0)
            { 
                object lastEntity = dataGrid.SelectedItems[dataGrid.SelectedItems.Count - 1];

                foreach (T entity in dataGrid.GetDataSource<T>())
                {
                    if (entity == lastEntity)
                    {
                        break;
                    }

                    index++;
                }

            }

            return index;
        }
        
        /// <summary>
        /// 选择编辑下一个单元格
        /// </summary>
        /// <param name="grid"></param>
        public static void NextCellToEdit(this DataGrid grid)
        {
            // Nothing happens without a selected row, since the edit cell needs a row.
            if (grid.SelectedItem != null)//NavigateBackWards which move the cell when press "Tab","Shift"+Tab,You must select an Entity of DataGrid ,and while it has some columns which property are read only 
            {
                int nextColumnIndex = GetNextAvailableColumnIndex(grid);
                // The column is found by its DisplayIndex, which reordering moves away from its
                // position in Columns.
                grid.CurrentColumn = grid.Columns.First(column => column.DisplayIndex == nextColumnIndex);

                // ScrollIntoView brings the row and column on screen before BeginEdit edits the
                // current cell.
                grid.ScrollIntoView(grid.SelectedItem, grid.CurrentColumn);

                grid.BeginEdit();
            }
        }

        /// <summary>
        /// 获取DataGrid中下一个可以编辑的列序列
        /// </summary>
        /// <returns></returns>
        private static int GetNextAvailableColumnIndex(DataGrid grid)
        {
            return grid.GetNextAvailableColumn().DisplayIndex;
        }

        /// <summary>
        /// 获取DataGrid中下一个可以编辑的列
        /// </summary>
        /// <returns></returns>
        public static DataGridColumn GetNextAvailableColumn(this DataGrid grid)
        {
            // Wraps to column 0 past the end, then skips read-only and collapsed columns; if every
            // column is read-only or collapsed it stops after one round.
            int nextColumnIndex = grid.CurrentColumn.DisplayIndex + 1;
            // tried limits the search to one pass over the columns. With 4 columns, current
            // display index 3 and column 0 read-only, the index wraps to 0 and then moves to 1.
            int tried = 0;

            //This get the next Column index to edit and determine too that you don't go out of the range of columns selection  
            if (!(nextColumnIndex < grid.Columns.Count))
                nextColumnIndex = 0;

            //it localize the first avaible editable cell that it's not readonly in DataGrid
            while ((grid.Columns[nextColumnIndex].IsReadOnly || grid.Columns[nextColumnIndex].Visibility == Visibility.Collapsed) && tried++ < grid.Columns.Count)
            {
                if (nextColumnIndex < (grid.Columns.Count - 1))
                    nextColumnIndex++;
                else
                    nextColumnIndex = 0;
            }

            return grid.Columns[nextColumnIndex];
        }

        /// <summary>
        /// 判断是否为DataGrid最后一列
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static bool IsLastCell(this DataGrid grid)
        {
            int currentColumnIndex = grid.CurrentColumn.DisplayIndex;

            // True when the current column has the highest display index, or when every later
            // column is read-only or collapsed. For example, with 5 columns, current index 2 and
            // columns 3 and 4 read-only, it returns true.
            if (currentColumnIndex == grid.Columns.Count - 1)
            {
                return true;
            }

            for (int nextColumnIndex = currentColumnIndex + 1; nextColumnIndex <= grid.Columns.Count - 1; nextColumnIndex++)
            {
                if (!grid.Columns[nextColumnIndex].IsReadOnly && grid.Columns[nextColumnIndex].Visibility != Visibility.Collapsed)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 判断是否为DataGrid最后一行
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static bool IsLastRow(this DataGrid grid)
        {
            ICollection collection = grid.ItemsSource as ICollection;

            // A source that is not an ICollection, or no source at all, counts as the last row, so
            // Enter on the last cell appends a row.
            if (collection != null)
            {
                return grid.SelectedIndex == collection.Count - 1 ? true : false;
            }
            else
            {
                return true;
            }
        }

        #endregion
    }
}
