/*
 * Adds to INotifyPropertyChanged a method with the PropertyChangedEventHandler signature, so an
 * implementer can subscribe it to another object's PropertyChanged event.
 */
using System.ComponentModel;

namespace Excelbehavior
{
    /// <summary>
    /// 瀹炵幇鎸囧畾鐨勬帴鍙h爣璇嗕负render_鍓嶈兘涓嶮I瀵逛簬灞炴€, render_鍓嶈兘绛塮orms涓殑绾con.
    /// </summary>
    public interface IRaisePropertyChange : INotifyPropertyChanged
    {
        void PropertyChangedHandler(object sender, PropertyChangedEventArgs e);
    }
}
