using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using System;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common.DAL.Abstract
{
    /// <summary>
    /// Класс для работы с представлениями с выделением найденных ID
    /// </summary>
    /// <typeparam name="T">Тип сущности представления</typeparam>
    public abstract class AbstractViewSelectedItemsDAO<T> : AbstractViewDAO<T> where T : DomainObject, ICheckedDomainObject, new()
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="unitOfWork">Хранилище для работы с БД.</param>
        public AbstractViewSelectedItemsDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Получить строку запроса для выборки строк с установкой флага выбора.
        /// </summary>
        /// <param name="param">Параметры для выборки.</param>
        /// <returns>Строка запроса.</returns>
        protected virtual string GetCheckedQueryString(BaseQueryParam param)
        {
            throw new NotImplementedException("Метод запроса с выбором строк не реализован");
        }

        /// <summary>
        /// Запрос главной строки запроса
        /// </summary>
        /// <param name="param">Элемент пагинации</param>
        /// <returns>Строка запроса</returns>
        protected sealed override string GetMainQueryString(BaseQueryParam param)
        {
            // The main query needs SelectedItemQueryParam because it reads selectedItemsId.
            if (!(param is SelectedItemQueryParam))
            {
                throw new Exception("Тип параметров не является SelectedItemQueryParam.");
            }

            SelectedItemQueryParam fltr = (SelectedItemQueryParam)param;
            string selectString = string.Empty;

            string sqlStrBase = GetCheckedQueryString(fltr);

            // Id-only requests skip the IsChecked column and return the base query as it is.
            if (fltr.isOnlyId)
            {
                selectString = sqlStrBase;
            }
            else
            {
                var sqlStrSelect = "CAST(0 AS BIT) AS IsChecked";
                // With no selected ids, every row gets IsChecked = 0; an empty IN () list would be
                // invalid SQL.
                if (fltr.selectedItemsId != null && fltr.selectedItemsId.Any())
                {
                    var ids = string.Join(",", fltr.selectedItemsId);
                    sqlStrSelect = "CAST(CASE WHEN t.Id IN (" + ids + ") THEN 1 ELSE 0 END AS BIT) AS IsChecked";
                }

                // IsChecked comes before the view columns.
                selectString = @"SELECT " + sqlStrSelect + @",* FROM ( " + sqlStrBase + ") t ";
            }

            return selectString;
        }
    }
}
