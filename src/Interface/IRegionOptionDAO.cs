using System;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common.Interface
{
    /// <summary>
    /// Класс доступа к данным для областных опций
    /// </summary>
    public interface IRegionOptionDAO
    {
        /// <summary>
        /// Получить значение даты опции
        /// </summary>
        /// <param name="optionType_Id">Тип опции.</param>
        /// <returns>Значение опции.</returns>
        DateTime? GetDateTimeOption(long optionType_Id);

        /// <summary>
        /// Получить значение целочисленной опции
        /// </summary>
        /// <param name="optionType_Id">Тип опции.</param>
        /// <returns>Значение опции.</returns>
        int? GetOptionTypeInt(long optionType_Id);

        /// <summary>
        /// Получить опцию
        /// </summary>
        /// <param name="optionType_Id">Тип опции</param>
        /// <returns>Опция.</returns>
        RegionOption Get(long optionType_Id);
    }
}
