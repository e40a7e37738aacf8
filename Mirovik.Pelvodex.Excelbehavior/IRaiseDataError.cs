using System.ComponentModel;

namespace Mirovik.Pelvodex.Excelbehavior
{
    /// <summary>
    /// DataGrid行数据错误处理接口
    /// </summary>
    public interface IRaiseDataError : INotifyDataErrorInfo
    {
        /// <summary>
        /// 检验DataGrid行属性是否符合数据验证规则
        /// </summary>
        /// <param name="propertyName">行属性名</param>
        void RaiseDataError(string propertyName);

        /// <summary>
        /// 错误帮助
        /// </summary>
        EntityErrorHelper ErrorHelper { get; }
    }
}
