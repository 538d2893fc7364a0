/*
 * Declares a generic paged listing contract. Implementations supply their query, table name, join
 * and count fields as strings, and return items or ids filtered by inspectorate, date range,
 * search text and selected ids.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace IS.DaldeNia.Platform.DAL.Common.USMT.Web
{
    public interface IAbstarctUSMTWebDAO<T>
    {
        string GetQuery(string id, bool isFull, long? inspectorate_Id);
        string GetTableName { get; }
        /// <summary>
        /// The count comes back as a list of T through the out parameter, not as a number.
        /// </summary>
        List<T> GetAllWithPaging(long? inspectorate_Id,DateTime? startDate, DateTime? endDate, string Id, int start, int limit, string sort, string search, string customSearch, out List<T> count, List<long> selectedItemsId);
        string GetJoin { get; }
        List<long> GetIdSelectItemForCurrentUSMTView(long? inspectorate_Id, DateTime? startDate, DateTime? endDate, string Id, int start, int limit, string sort, string search, string customSearch, List<long> selectedItemsId);
        string GetCountFields { get; }
        List<T> GetByIds(List<long> selectedItemsId);
        string searchByIsChecked { get; }
    }
}
