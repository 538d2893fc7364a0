using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Интерфейс для работы с объектом платформенной опции
    /// </summary>
    public interface IPlatformOptionDAO
    {
        /// <summary>
        /// Получить платформенную опцию по ID
        /// </summary>
        /// <param name="optionType_Id">Идентификатор типа</param>
        /// <returns>Платформенная опция</returns>
        Option GetByOptionTypeId(long optionType_Id);
    }
}
