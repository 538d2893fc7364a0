using IS.DaldeNia.Platform.Core.Data;
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Интерфейс объекта доступа к данным для объекта БД PaidActionType
    /// </summary>
    public interface IPaidActionTypeDAO
    {
        /// <summary>
        /// Загрузить из БД справочник
        /// </summary>
        void Load();

        /// <summary>
        /// Возвращает список платных действий
        /// </summary>
        /// <returns>Список платных действий</returns>
        List<PaidActionType> ReturnPaidActionTypes();

        /// <summary>
        /// Возвращает запись из списка платных действий и начислений по ID
        /// </summary>
        /// <param name="id">ID записи</param>
        /// <returns>Платное действие или начисление</returns>
        PaidActionType GetLocalById(long id);

        /// <summary>
        /// Получить список активных записей. Только записи с видом АВ
        /// </summary>
        /// <param name="actionTypeId">Вид административного действия.</param>
        /// <param name="kbk">КБК.</param>
        /// <returns></returns>
        List<PaidActionType> GetForAdministrativeViolation(long actionTypeId, string kbk);

        /// <summary>
        /// Получить список записей. Только записи с видом АВ
        /// </summary>
        /// <param name="actionTypeId">Вид административного действия.</param>
        /// <param name="kbk">КБК.</param>
        /// <returns></returns>
        List<PaidActionType> GetForAdministrativeViolationWithoutActiveCheck(long actionTypeId, string kbk);
    }
}
