/*
 * Builds and runs paged SQL queries over a view for entity type T. A subclass supplies the base
 * SELECT through GetMainQueryString and can supply key replacements through GetReplaceKeyQuery.
 * GetQueryStringWithoutOrderBy wraps that SELECT in a derived table and adds the search filter,
 * and the count, summary and page queries are all built on top of it. GetAll runs the count query
 * first; only when rows exist does it run the summary query and then the page query. Every query
 * goes through the shared _unitOfWork.
 */
using System;
using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure;
using System.Linq;
using System.Threading.Tasks;

namespace IS.DaldeNia.Platform.DAL.Common.DAL.Abstract
{
    /// <summary>
    /// Класс для работы с представлениями
    /// </summary>
    /// <typeparam name="T">Тип сущности представления</typeparam>
    public class AbstractViewDAO<T> : AbstractDAO, IAbstractGetAllDAO, IAbstractGetIdDAO<T> where T : DomainObject, new()
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="unitOfWork">Хранилище для работы с БД.</param>
        public AbstractViewDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// С пагинацией
        /// </summary>
        /// <param name="param">Элемент пагинации</param>
        /// <returns></returns>
        public List<DomainObject> GetAll(BaseQueryParam param, out List<KeyDecimalValue> totalSummary)
        {
            // Single() expects exactly one row from the COUNT(*) query.
            var count = _unitOfWork.ExecuteQuery<int>(GetCountString(param), null).Single();
            // On zero rows, neither the summary query nor the page query is sent, and both results
            // are empty lists.
            if(count <= 0)
            {
                totalSummary = new List<KeyDecimalValue>();
                return new List<DomainObject>();
            }
            else
            {
                // Summary totals are computed over the whole filtered set, not only the current
                // page.
                totalSummary = GetAllQueryCount(param);
                var list = _unitOfWork.ExecuteQuery<T>(GetPageString(param), null).ToList<DomainObject>();
                return GetResultList(param, list);
            }
        }

        /// <summary>
        /// Преобразование результата 
        /// </summary>
        /// <param name="param"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        protected List<DomainObject> GetResultList(BaseQueryParam param, List<DomainObject> list)
        {
            // In id-only mode, each row is reduced to a bare IdDomainObject that carries only its
            // Id.
            if (param.isOnlyId)
            {
                var listOnlyIds = new List<DomainObject>();
                // The lock is needed because List is not thread-safe. Items are added in whatever
                // order the threads finish, so the result order can differ from the order of list.
                Parallel.ForEach(list, item =>
                {
                    var idObject = new IdDomainObject() { Id = item.Id };
                    lock (listOnlyIds)
                        listOnlyIds.Add(idObject);
                });
                return listOnlyIds;
            }
            else
                return list;
        }

        /// <summary>
        /// Получить данные для строки суммы
        /// </summary>
        /// <param name="param">Элемент пагинации</param>
        /// <returns>Данные для строки суммы</returns>
        protected List<KeyDecimalValue> GetAllQueryCount(BaseQueryParam param)
        {
            // A null or empty summary list yields an empty result without a database call.
            if (param.summary != null && param.summary.Any())
            {
                return _unitOfWork.ExecuteQuery<KeyDecimalValue>(GetSumByFieldString(param), null).ToList();
            }
            return new List<KeyDecimalValue>();
        }

        /// <summary>
        /// Формирование строки сортировки
        /// </summary>
        /// <param name="param">Элемент пагинации</param>
        /// <returns>Строка сортировки</returns>
        protected string GetQuerySortString(BaseQueryParam param)
        {
            // Id-only queries always sort by Id, so no sort parameters are checked for them.
            if (param.isOnlyId)
            {
                return " ORDER BY Id";
            }

            // Outside id-only mode, at least one of sort or sortDefault must be set, and sort
            // takes precedence.
            if (string.IsNullOrWhiteSpace(param.sort) && string.IsNullOrWhiteSpace(param.sortDefault))
            {
                throw new Exception("Отсутствуют параметры сортировки или базовый класс параметров.");
            }

            BuildSearchConditionString<T> builderSearch = new BuildSearchConditionString<T>();
            var sortString = builderSearch.GetSortString(!string.IsNullOrWhiteSpace(param.sort) ? param.sort : param.sortDefault, "Id");

            // The prefix is added only when the builder returns text, so an empty sort stays
            // empty.
            if (!string.IsNullOrWhiteSpace(sortString))
            {
                sortString = " ORDER BY " + sortString;
            }

            return sortString;
        }

        /// <summary>
        /// Формирование строки запроса
        /// </summary>
        /// <param name="param">Элемент пагинации</param>
        /// <returns>Строка запроса</returns>
        protected string GetQueryStringWithoutOrderBy(BaseQueryParam param)
        {
            // A null param fails here, before any SQL is built.
            if (param == null)
            {
                throw new Exception("Отсутствуют параметры сортировки или базовый класс параметров.");
            }

            BuildSearchConditionString<T> builderSearch = new BuildSearchConditionString<T>();
            var searchString = builderSearch.GetSearchString(param.search, param.searchType, GetReplaceKeyQuery());

            // The builder's fragment is appended after "WHERE 1=1", so WHERE appears only when
            // there is something to filter.
            if (!string.IsNullOrWhiteSpace(searchString))
            {
                searchString = @"WHERE 1=1" + searchString;
            }

            string selectClause = "*";
            // Id-only mode selects just the Id column from the derived table t.
            if(param.isOnlyId)
            {
                selectClause = "Id";
            }

            string query =
@"SELECT " + selectClause +
@" FROM (" +
GetMainQueryString(param) +
@") t " +
searchString;

            return query;
        }

        /// <summary>
        /// Строка запроса для подсчета строк
        /// </summary>
        /// <param name="param">Элемент пагинации</param>
        /// <returns>Строка запроса</returns>
        protected string GetCountString(BaseQueryParam param)
        {
            // Counts the rows of the filtered query without sorting or paging.
            return @"SELECT COUNT(*) " +
                @"FROM (" +
                    GetQueryStringWithoutOrderBy(param) +
                @") t ";
        }

        /// <summary>
        /// Формирование строки запроса суммы по полям
        /// </summary>
        /// <param name="param">Элемент пагинации</param>
        /// <returns>Строка запроса</returns>
        protected string GetSumByFieldString(BaseQueryParam param)
        {
            List<string> listOfKeys = param.summary.Select(x => x.Name).ToList();
            {
                string selectFields = string.Empty;

                // SUM fields treat NULL as 0, so a column that is all NULL sums to 0 rather than
                // NULL.
                foreach (var item in param.summary.Where(x => x.SummaryType == SummaryType.SUM).Select(x => x.Name))
                {
                    selectFields += ", SUM(ISNULL(" + QuoteName(item) + ", 0)) AS " + QuoteName(item) + " ";
                }

                foreach (var item in param.summary.Where(x => x.SummaryType == SummaryType.COUNT).Select(x => x.Name))
                {
                    // A COUNT field named "Count" becomes COUNT(*), which counts every row; any
                    // other name counts that column's non-null values.
                    selectFields += ", COUNT(" + (item.Equals("Count") ? "*" : QuoteName(item)) + ") AS " + QuoteName(item) + " ";
                }

                // Removes the leading comma. If the summary has items but none are SUM or COUNT,
                // selectFields is empty and Substring throws.
                selectFields = selectFields.Substring(1);

                var tempCTE = "WITH tempCTE AS (SELECT " + selectFields +
                                 " FROM (" + GetQueryStringWithoutOrderBy(param) + ") t " +
                              ") ";

                var sumCTE = string.Empty;
                // Each key becomes one row with a quoted key and a DECIMAL value. Single quotes in
                // the key literal are doubled. For example, summary items Amount (SUM) and Count
                // (COUNT) produce two rows, ('Amount', total) and ('Count', row count).
                foreach (var item in listOfKeys)
                {
                    sumCTE += "UNION ALL SELECT '" + (item ?? string.Empty).Replace("'", "''") + "' " + "as [Key], CAST(" + QuoteName(item) + " AS DECIMAL) AS [Value] FROM tempCTE ";
                }
                // Removes the first "UNION ALL", which is nine characters, so the union starts
                // with a plain SELECT.
                sumCTE = sumCTE.Substring(9);

                return tempCTE + sumCTE;
            }
        }

        /// <summary>
        /// Экранирование имени поля для запроса
        /// </summary>
        /// <param name="name">Имя поля</param>
        /// <returns>Экранированное имя поля</returns>
        private static string QuoteName(string name)
        {
            // Closing brackets are doubled so the name stays one identifier: "a]b" becomes
            // "[a]]b]". A null name becomes "[]".
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Строка запроса для выода с пагинацией
        /// </summary>
        /// <param name="param">Параметры запроса</param>
        /// <returns>Строка запроса</returns>
        protected string GetPageString(BaseQueryParam param)
        {
            if (param.start == null)
                throw new Exception("В запросе страницы не указана начальная строка");
            if (param.limit == null)
                throw new Exception("В запросе страницы не указан размер страницы");

            // Values below 1 are written back into param as 1, so the caller sees the adjusted
            // start and limit.
            if (param.start < 1)
                param.start = 1;
            if (param.limit < 1)
                param.limit = 1;

            var rawQuery = GetQueryStringWithoutOrderBy(param);
            var sort = GetQuerySortString(param);

            // Id-only requests return every matching Id without paging.
            if (param.isOnlyId)
            {
                return rawQuery;
            }
            return GetQueryByPaging(rawQuery, param.start.Value, param.limit.Value, sort) ?? "";
        }

        /// <summary>
        /// Запрос главной строки запроса
        /// </summary>
        /// <param name="param">Элемент пагинации</param>
        /// <returns>Строка запроса</returns>
        protected virtual string GetMainQueryString(BaseQueryParam param)
        {
            throw new NotImplementedException("Метрод получения строки запроса не реализован");
        }

        protected virtual Dictionary<string, string> GetReplaceKeyQuery()
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Формирование строки запроса с пагинацией для SQL Server 2005
        /// </summary>
        /// <param name="query">Строка запроса</param>
        /// <param name="startRow">Текущая строка</param>
        /// <param name="limit">Количество строк</param>
        /// <param name="sort">Строка сортировки</param>
        /// <returns>Строка запроса</returns>
        protected string GetQueryByPaging(string query, int startRow, int limit, string sort)
        {
            // Rows are numbered with the sort plus Id as a tie-breaker, and the sort is applied
            // again to the outer result. Both bounds are inclusive: start 11 and limit 10 select
            // rows 11 through 20.
            return
                string.Format("select * from (select row_number() over(" + sort + ", Id) as rownumber, t.* from ({0}) t) q where rownumber between {1} and {2}" + sort,
                    query, startRow, startRow + limit - 1);
        }

        protected string GetQueryById(long id)
        {
            // Passes null as the parameter to GetMainQueryString and appends a plain WHERE on Id.
            return $"{GetMainQueryString(null)} WHERE Id = {id}";
        }

        public T GetById(long id)
        {
            try
            {
                // Single() throws when there are zero or several rows. Any error, including those,
                // is rethrown wrapped with the original as InnerException.
                return _unitOfWork.ExecuteQuery<T>(GetQueryById(id), null).Single();
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка запроса записи по Id.", ex);
            }
        }
    }
}
