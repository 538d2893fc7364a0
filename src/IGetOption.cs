using IS.DaldeNia.Platform.Core;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Интерфейс для получения значения опции
    /// </summary>
    public interface IGetOption
    {
        /// <summary>
        /// Получить логическое значение опции
        /// </summary>
        /// <param name="optionType_Id">Опция</param>
        /// <returns>Логическое значение</returns>
        bool GetOptionBoolean(long optionType_Id);

        /// <summary>
        /// Получить строковое значение опции
        /// </summary>
        /// <param name="optionType_Id">Опция</param>
        /// <returns>Строковое значение</returns>
        string GetOptionString(long optionType_Id);

        /// <summary>
        /// Returns the whole regional option record for the option type.
        /// </summary>
        RegionOption Get(long optionType_Id);

        /// <summary>
        /// Stores the value for the option type as a string.
        /// </summary>
        void SetOption(long optionType_Id, string value);
        int? GetOptionTypeInt(long optionType_Id);
    }
}
