/*
 * Base data access for register views: subclasses supply the view name, the default ordering, the
 * date column and an optional register name, and every query here is built from those pieces.
 * Filtered reads combine an inspectorate filter with a date range. The paged reads run a COUNT
 * over the same query text and parameters before fetching the requested page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.DAL.Common
{
	public abstract class AbstractRegisterDAO<T> : AbstractDAO<T>, IAbstractRegisterDAO<T> where T : DomainObject
	{
		/// <summary>
		/// When non-empty, it turns on logging of Get calls under this name.
		/// </summary>
		protected abstract string registerName { get; }

		public override T GetById(long id)
		{
			// SingleOrDefault gives null when no row matches and throws when more than one does.
			return _unitOfWork.ExecuteQuery<T>("SELECT * FROM " + viewName + " WHERE Id = {0} ORDER BY " + orderBy, id).SingleOrDefault();
		}


		/// <summary>
		/// This is the column name spliced into every date filter below, so subclasses can override
		/// it to filter on another column.
		/// </summary>
		protected virtual string dateType
		{
			get
			{
				return ("OperationDate");
			}
		}

		protected abstract string viewName { get; }
		protected abstract string orderBy { get; }

		protected AbstractRegisterDAO(UnitOfWorkBase context)
			: base(context)
		{
		}


		public virtual List<T> Get(Inspectorate inspectorate, DateTime? startDate, DateTime? endDate)
		{
			// The adjusted bounds are used both in the log text and in the query.
			startDate = DateHelper.StartOfDay(startDate);
			endDate = DateHelper.EndOfDay(endDate);


			if (!string.IsNullOrEmpty(registerName))
			{
				LogSelectDAO.WriteLog(registerName, string.Format("Инспекция: {0}, c {1:dd.MM.yyyy} по {2:dd.MM.yyyy}",
					inspectorate == null || inspectorate.Code == 0 ? "Все" : inspectorate.Id.ToString(),
					startDate, endDate));
			}
			return _unitOfWork.ExecuteQuery<T>("SELECT * FROM " + viewName + " WHERE Inspectorate_Id = ISNULL({0}, Inspectorate_Id) AND " + dateType + " BETWEEN ISNULL({1}, " + dateType + ") AND ISNULL({2}, " + dateType + ") ORDER BY " + orderBy,
				inspectorate == null || inspectorate.Code == 0 ? null : (long?)inspectorate.Id, startDate, endDate).ToList();
		}
		public override string GetPagingWithIndex(string s, int start, int limit, string sort)
		{
			// If no sort is given, the subclass's default orderBy is used.
			if (string.IsNullOrWhiteSpace(sort)) sort = orderBy;
			return GetQueryByPaging(s, start, limit, sort);
		}


		public List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo,
			int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
		{
			dateFrom = DateHelper.StartOfDay(dateFrom);
			dateTo = DateHelper.EndOfDay(dateTo);

			// The placeholders are bound in the order Inspectorate_Id, dateTo, dateFrom, so {1} is
			// the upper date bound and {2} is the lower one.
			var queryPart = " * FROM " + viewName + " WHERE ({0} IS NULL OR Inspectorate_Id={0}) AND ({1} IS NULL OR " + dateType + "<={1}) AND ({2} IS NULL OR " + dateType + ">={2})";
			string s;
			if (selectedItemsId == null || selectedItemsId.Count == 0)
			{
				// The wrapper ending in "WHERE 1 = 1" lets the search text be appended as-is, so
				// that text must start with a connector such as AND.
				s = "SELECT * FROM ( SELECT CAST(0 AS BIT) AS IsChecked," + queryPart + ") t WHERE 1 = 1 ";
			}
			else
			{
				// For example, ids [5, 7] produce "Id IN(5,7)" for rows marked IsChecked = 1 and
				// "Id NOT IN(5,7)" for rows marked 0. The UNION of the two returns every matching
				// row with its flag.
				var selectedIds = string.Join(",", selectedItemsId);
				s = "SELECT * FROM (SELECT CAST(1 AS BIT) AS IsChecked," + queryPart + " AND Id IN(" + selectedIds + ")" +
				"UNION SELECT CAST(0 AS BIT) AS IsChecked," + queryPart +
								 " AND Id NOT IN(" + selectedIds + ")) t WHERE 1 = 1 ";
			}

			if (!string.IsNullOrWhiteSpace(search))
			{
				s += search;
			}

			// The count uses the same text and parameters as the page query, so the total matches
			// the rows before paging.
			count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + s + ") t", Inspectorate_Id, dateTo, dateFrom).First();

			return _unitOfWork.ExecuteQuery<T>(GetPagingWithIndex(s, start, limit, sort), Inspectorate_Id, dateTo, dateFrom).ToList();
		}

		public List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo,
			int start, int limit, string sort, string search, out int count)
		{
			dateFrom = DateHelper.StartOfDay(dateFrom);
			dateTo = DateHelper.EndOfDay(dateTo);

			var queryPart = "SELECT * FROM " + viewName + " WHERE ({0} IS NULL OR Inspectorate_Id={0}) AND ({1} IS NULL OR " + dateType + "<={1}) AND ({2} IS NULL OR " + dateType + ">={2})";

			// Here the search text is appended directly after the date conditions, so it also
			// needs a leading connector.
			if (!string.IsNullOrWhiteSpace(search))
			{
				queryPart += search;
			}

			count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + queryPart + ") t", Inspectorate_Id, dateTo, dateFrom).First();

			return _unitOfWork.ExecuteQuery<T>(GetPagingWithIndex(queryPart, start, limit, sort), Inspectorate_Id, dateTo, dateFrom).ToList();
		}

		public List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo,
			int start, int limit, string sort, string search, out ITotalCounter count)
		{
			dateFrom = DateHelper.StartOfDay(dateFrom);
			dateTo = DateHelper.EndOfDay(dateTo);

			var queryPart = "SELECT * FROM " + viewName + " WHERE ({0} IS NULL OR Inspectorate_Id={0}) AND ({1} IS NULL OR " + dateType + "<={1}) AND ({2} IS NULL OR " + dateType + ">={2})";

			if (!string.IsNullOrWhiteSpace(search))
			{
				queryPart += search;
			}

			// The count goes through the virtual GetCount, which maps COUNT(*) onto a Count
			// column.
			count = GetCount(queryPart, new object[] {Inspectorate_Id, dateTo, dateFrom});

			return _unitOfWork.ExecuteQuery<T>(GetPagingWithIndex(queryPart, start, limit, sort), Inspectorate_Id, dateTo, dateFrom).ToList();
		}

		protected virtual ITotalCounter GetCount(string query, object[] param)
		{
			return _unitOfWork.ExecuteQuery<TotalCounterBase>("SELECT COUNT(*) as Count FROM (" + query + ") t", param).First();
		}

		public List<T> GetFilteredAndOrderData(List<T> inputList, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType, string sort, string defaultSort)
		{
			// This works in memory on the given list: it filters with WhereDynamic, then orders by
			// sort, using defaultSort as the fallback.
			return inputList.WhereDynamic(searchBy, searchByType).OrderDynamic(sort, defaultSort).ToList();
		}

		public string GetOrderByDefault()
		{
			return orderBy;
		}
	}
}
