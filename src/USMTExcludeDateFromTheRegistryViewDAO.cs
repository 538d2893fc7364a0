/*
 * Reads rows of the vwUSMTExcludeDateFromTheRegistry view sorted by CreateDate: all rows, the rows
 * of one Type, or the rows of one Type in a date range with an optional inspectorate. Each query
 * is built as SQL text and run through the unit of work given to the constructor.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Представления исключения данных из реестра
    /// </summary>
    public class USMTExcludeDateFromTheRegistryViewDAO : AbstractRegisterDAO<USMTExcludeDateFromTheRegistryView>
    {
        public USMTExcludeDateFromTheRegistryViewDAO(UnitOfWorkBase context) : base(context) { }

        protected override string orderBy { get { return "CreateDate"; } }
        /// <summary>
        /// No register name is supplied; every query here uses only viewName and orderBy.
        /// </summary>
        protected override string registerName { get { return null; } }
        protected override string viewName { get { return "vwUSMTExcludeDateFromTheRegistry"; } }

        public override List<USMTExcludeDateFromTheRegistryView> GetAll()
        {
            return _unitOfWork
                .ExecuteQuery<USMTExcludeDateFromTheRegistryView>("select * from "
                    + viewName + " order by " + orderBy)
                .ToList();
        }

        /// <summary>
        /// type is a long, so formatting it into the SQL text inserts only an integer literal.
        /// </summary>
        public List<USMTExcludeDateFromTheRegistryView> GetAll(long type)
        {
            return _unitOfWork
                .ExecuteQuery<USMTExcludeDateFromTheRegistryView>(string.Format("select * from {0} where TYPE = {1} order by {2}", viewName, type, orderBy))
                .ToList();
        }

        public List<USMTExcludeDateFromTheRegistryView> GetByDate(long? inspectorate_id, DateTime? startDate, DateTime? endDate, long type)
        {
            string query = GetQueryByDate(inspectorate_id, startDate, endDate, type);
            return _unitOfWork.ExecuteQuery<USMTExcludeDateFromTheRegistryView>(query).ToList();
        }

        /// <summary>
        /// DateHelper widens the dates to whole days, so startDate and endDate on the same day
        /// cover that entire day. Placeholder {2} appears twice: when inspectorate_id is null the
        /// condition is true and all inspectorates match. GetByDate runs this string.
        /// </summary>
        public string GetQueryByDate(long? inspectorate_id, DateTime? startDate, DateTime? endDate, long type)
        {
            DateTime? start = DateHelper.StartOfDay(startDate);
            DateTime? end = DateHelper.EndOfDay(endDate);

            string resultQuery =
                 _unitOfWork.BuildQueryString(@"select * from " + viewName
                     + " WHERE " +
                " (CreateDate between {0} and {1}) AND ({2} IS NULL OR Inspectorate_Id = {2}) AND Type = {3}"
               , start, end
               , inspectorate_id
               , type);

            return resultQuery;
        }
    }
}
