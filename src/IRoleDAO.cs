using IS.DaldeNia.Platform.Core.Data;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Класс для работы с объектом БД Role
    /// </summary>
    public interface IRoleDAO
    {
        /// <summary>
        /// Получить список ролей инспекторов, с которыми работает приложение.
        /// </summary>
        /// <returns>Список ролей.</returns>
        IQueryable<Role> GetAllQueryable();
    }
}
