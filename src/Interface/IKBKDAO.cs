using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common.Interface
{
    /// <summary>
    /// Класс доступа к данным КБК.
    /// </summary>
    public interface IKbkDAO
    {
        /// <summary>
        /// Получить КБК по коду.
        /// </summary>
        /// <param name="code">Код.</param>
        /// <returns>КБК.</returns>
        KBK GetKBKOnCode(string code);
    }
}
