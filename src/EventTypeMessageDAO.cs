using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Класс доступа к данным таблицы EventTypeMessage
    /// </summary>
    public class EventTypeMessageDAO : AbstractDAO<EventTypeMessage>
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="context">Контекст подключения</param>
        public EventTypeMessageDAO(UnitOfWorkBase context) : base(context) { }
    }
}
