using System.ComponentModel;

namespace Mirovik.Pelvodex.Excelbehavior
{
    /// <summary>
    /// DataGrid行属性改变时处理接口
    /// </summary>
    public interface IRaisePropertyChange : INotifyPropertyChanged
    {
        /// <summary>
        /// DataGrid行属性改变触发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PropertyChangedHandler(object sender, PropertyChangedEventArgs e);
    }
}
