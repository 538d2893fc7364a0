namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Интерфейс объекта доступа к данным для уведомлений
    /// </summary>
    public interface INotificationDAO
    {
        /// <summary>
        /// Добавить уведомление для пользователей, согласно области присутсвия инспекции.
        /// </summary>
        /// <param name="inspectorateId">Инспекция.</param>
        /// <param name="text">Текст.</param>
        /// <param name="typeNotificationConst">Тип уведомления.</param>
        /// <param name="typeForGroup">Тип для группировки.</param>
        /// <param name="checkDuplicate">Получать ли признак наличия уведомлений с таким же текстом за аналогичный период.</param>
        /// <param name="duplicateCheckDays">Период, в днях, за который просматриваются дубликаты.</param>
        void AddNotificationForInspectorate(long? inspectorateId, string text, long typeNotificationConst, string typeForGroup, bool checkDuplicate, int? duplicateCheckDays, bool isAdmin);
    }
}
