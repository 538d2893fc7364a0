/*
 * Builds the base SELECT for a register view that has a selection flag. It reads a
 * RegisterQueryParam and filters by inspectorate and, when T implements IRegisterViewDomainObject,
 * by a date range on dateFilterName. The resulting string serves as the checked query that
 * AbstractViewSelectedItemsDAO wraps.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.Core.Data.Interface;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure;
using System;

namespace IS.DaldeNia.Platform.DAL.Common.DAL.Abstract
{
    /// <summary>
    /// Класс для получения объектов из регистров.
    /// </summary>
    /// <typeparam name="T">Тип сущности регистра</typeparam>
    public abstract class AbstractViewRegisterDAO<T> : AbstractViewSelectedItemsDAO<T> where T : DomainObject, IRegisterViewWithotOperationDateDomainObject, new()
    {
        /// <summary>
        /// Имя представления
        /// </summary>
        protected abstract string viewName { get; }

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="unitOfWork">Хранилище для работы с БД.</param>
        public AbstractViewRegisterDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Наименование поля типа даты для фильтрации
        /// </summary>
        protected virtual string dateFilterName
        {
            // Subclasses override this when their view filters on a different date column.
            get
            {
                return "OperationDate";
            }
        }

        /// <summary>
        /// Получить запрос к представлению
        /// </summary>
        /// <param name="param">Фильтры</param>
        /// <returns>Строка запроса</returns>
        protected override string GetCheckedQueryString(BaseQueryParam param)
        {
            // Any other parameter type is rejected, because the date and inspectorate fields exist
            // only on RegisterQueryParam.
            if (!(param is RegisterQueryParam))
            {
                throw new Exception("Тип параметров не является RegisterQueryParam.");
            }

            RegisterQueryParam fltr = (RegisterQueryParam)param;
            // Start and end are widened to whole days and written back into the caller's parameter
            // object.
            fltr.StartDate = DateHelper.StartOfDay(fltr.StartDate);
            fltr.EndDate = DateHelper.EndOfDay(fltr.EndDate);


            var query = "SELECT * FROM " + viewName;

            string parametrFilter = string.Empty;
            // The inspectorate Id is inserted as a number. For example, Id 5 with no dates gives
            // "SELECT * FROM view WHERE Inspectorate_Id = 5".
            if (fltr.inspectorate_Id.HasValue)
            {
                parametrFilter += string.Format("Inspectorate_Id = {0} ", fltr.inspectorate_Id);
            }

            // Dates are ignored for types that only implement the interface without an operation
            // date.
            if(typeof(IRegisterViewDomainObject).IsAssignableFrom(typeof(T)))
            {
                if (fltr.StartDate != null)
                {
                    // Each date passes DateHelper.CheckTaltatorDate before it is used. "AND" is
                    // added only when a condition already precedes it.
                    DateHelper.CheckTaltatorDate(fltr.StartDate.Value);
                    parametrFilter += string.Format("{0} {1} >= '{2:yyyyMMdd}' ",
                    !string.IsNullOrWhiteSpace(parametrFilter) ? "AND" : string.Empty, dateFilterName, fltr.StartDate);
                }
                if (fltr.EndDate != null)
                {
                    DateHelper.CheckTaltatorDate(fltr.EndDate.Value);
                    // The end bound keeps its time part, so the end-of-day value set above is
                    // included in the range.
                    parametrFilter += string.Format("{0} {1} <= '{2:yyyyMMdd HH:mm:ss}' ",
                    !string.IsNullOrWhiteSpace(parametrFilter) ? "AND" : string.Empty, dateFilterName, fltr.EndDate);
                }
            }

            // Trim removes the trailing space and any leading space left when a condition begins
            // with an empty prefix.
            parametrFilter = parametrFilter.Trim();
            if (!string.IsNullOrWhiteSpace(parametrFilter))
            {
                query = query + " WHERE " + parametrFilter;
            }

            return query;
        }
    }
}
