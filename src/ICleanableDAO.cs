namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Интерфейс, ограничивающий функциональность для очистки объектов
    /// </summary>
    public interface ICleanableDAO : IAbstractDAO
    {
        /// <summary>
        /// Получить общее количество объектов
        /// </summary>
        /// <returns></returns>
        long GetCount();

        /// <summary>
        /// Удалить устаревшие сущности
        /// </summary>
        /// <param name="age">Возраст в днях, если сущность старше current.Date - age, она будет удалена</param>
        /// <returns></returns>
        long DeleteOutdatedEntities(long age);
    }
}
