using IS.DaldeNia.Platform.Core.Data;
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Класс для для работы с объектом БД Inspector
    /// </summary>
    public interface IInspectorDAO : IAbstractDAO<Inspector>
    {
        /// <summary>
        /// Возвращает Инспекцию инспектора по Id инспектора
        /// </summary>
        /// <param name="id">Id инспектора</param>
        /// <returns>Инспекция инспектора</returns>
        Inspectorate GetInspectorateByInspectorId(long id);

        /// <summary>
        /// Возвращает инспектора по его логину
        /// </summary>
        /// <param name="login">Логин инспектора</param>
        /// <returns>Инспектор</returns>
        Inspector Get(string login);

        /// <summary>
        /// Возвращает инспектора по его логину и коду инспектората
        /// </summary>
        /// <param name="login">Логин инспектора</param>
        /// <param name="inspectorateId">Id инспектората</param>
        /// <returns>Инспектор</returns>
        Inspector Get(string login, long inspectorateId);

        /// <summary>
        /// Возвращает инспектора по его логину и паролю
        /// </summary>
        /// <param name="login">Логин инспектора</param>
        /// /// <param name="password">Пароль инспектора</param>
        /// <returns>Инспектор</returns>
        List<Inspector> Get(string login, string password);

        /// <summary>
        /// Возвращает всех активных инспекторов без заполнения бусса
        /// </summary>
        /// <returns></returns>
        List<Inspector> GetAllActive();

        /// <summary>
        /// Возвращает список инспекторов по их Id
        /// </summary>
        /// <param name="ids">Id инспекторов</param>
        /// <returns></returns>
        List<Inspector> GetByIds(long[] ids);

        /// <summary>
        /// Возвращает Инспекцию по коду ИФНС ответственного инспектора
        /// </summary>
        /// <param name="code">Код инспекции</param>
        /// <returns></returns>
        List<Inspector> GetByInspectorateCode(int code);

        /// <summary>
        /// Возвращает Инспекцию по Id.
        /// </summary>
        /// <param name="inspectorate_Id">Id инспектората</param>
        /// <returns></returns>
        List<Inspector> GetByInspectorateId(long inspectorate_Id);

        /// <summary>
        /// Получить инспекторов по роли пользователя в системе. Если не задан Код инспектора, то поиск по всей БД.
        /// </summary>
        /// <param name="role">Роль</param>
        /// <param name="inspectorate_Id">Id инспектората</param>
        /// <returns>Список инспекторов.</returns>
        List<Inspector> GetByRoleName(string role, long? inspectorate_Id);

        /// <summary>
        /// Возвращает инспекторов, которые являются ответственными по регионам из списка
        /// </summary>
        /// <returns></returns>
        List<Inspector> GetInspectorIsAdmin();

        /// <summary>
        /// Возвращает инспекторов, которые являются ответственными по инспекции из списка 
        /// </summary>
        /// <param name="inspectorate_Id">Id инспекции</param>
        /// <returns></returns>
        List<Inspector> GetInspectorIsAdmin(long inspectorate_Id);

        /// <summary>
        /// Возвращает фио инспектора по его Id
        /// </summary>
        /// <remarks>
        /// Данный метод предназначен исключительно для использования с целью получения логирования.
        /// В случае работы с объектами не используйте его, применйте вместо него метод GetLocalById,
        /// Метод имеет высокую производительность в части времени работы
        /// </remarks>
        string GetInspectorName(long id);

        /// <summary>
        /// Возвращает инспекторов, которые принадлежат к Центральному аппарату
        /// </summary>
        /// <returns></returns>
        List<Inspector> GetPguAdmin();

        /// <summary>
        /// Получить всех ответственных инспекторов территорий
        /// </summary>
        /// <returns></returns>
        List<Inspector> GetRegionInspector();

        /// <summary>
        /// Возвращает список инспекторов без текущего инспектора
        /// </summary>
        /// <returns></returns>
        List<Inspector> GetWithoutCurrentInspector();

        /// <summary>
        /// Возвращает список инспекторов без инспекторов, которые являются ответственными по регионам
        /// </summary>
        /// <returns></returns>
        List<Inspector> GetWithoutRegionInspector();
    }
}
