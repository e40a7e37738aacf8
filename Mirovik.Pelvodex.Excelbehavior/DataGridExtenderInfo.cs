/*
 * Holds settings and a change callback for the grid behavior, plus the event data that carries the
 * changed entities and a type string. RaiseRowChangedEvent passes the grid and that data to
 * RowsChanged and does nothing when no callback is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Mirovik.Pelvodex.Excelbehavior
{
    public class EntityChangedEventArgs : EventArgs
    {
        public IList<object> ChangedEntities { get; set; }
        public string Type { get; set; }
    }

    public class DataGridExtenderInfo
    {
        public string AutoIncreaseField { get; set; }
        public CopyPasteStrategy CopyPasteStrategy { get; set; }
        public Action<DataGrid,EntityChangedEventArgs> RowsChanged { get; set; }

        public bool Addable { get; set; }
        public bool Deleteable { get; set; }
        public bool UseEnterNavigation { get; set; }
        public IEnumerable<string> CopyPropertyList { get; set; }

        public void RaiseRowChangedEvent(DataGrid dataGrid,EntityChangedEventArgs args)
        {
            if (RowsChanged != null)
                RowsChanged(dataGrid, args);
        }
    }
}
