/*
 * Ties one strategy to one DataGrid. Copy turns the selection into text and hands it to
 * ClipboardHelper together with the key event, and Paste reads text back through ClipboardHelper
 * and applies it with SetData.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Mirovik.Pelvodex.Excelbehavior
{
    public abstract class CopyPasteStrategy
    {
        public DataGrid dataGrid { get; set; }
        public CopyPasteStrategy(DataGrid dataGrid)
        {
            this.dataGrid = dataGrid;
        }

        public abstract string GetSelectedData() ;
        public abstract void SetData(string textData) ;

        public virtual void Copy(KeyEventArgs e)
        {
            var str = GetSelectedData();

            ClipboardHelper.SetData(e, str);
        }

        public virtual void Paste(KeyEventArgs e)
        {
            var text = ClipboardHelper.GetData(e);
            SetData(text);
        }
    }
}
