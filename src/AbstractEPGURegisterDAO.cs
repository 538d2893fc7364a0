/*
 * Builds a raw SQL query that filters a register view for one inspectorate, then runs it to get a
 * total row count and one page of rows. GetBaseRegisterServiceTypeQuery reads the inspectorate's
 * portal code mappings and joins them into an OR chain. It adds region, date and deadline
 * conditions and lets the unit of work fill the placeholders. Last come the status and overdue
 * conditions, which differ for region 50. GetRegisterServiceTypeIndexWithPaging appends the
 * caller's search text and issues a count query and a paged query over the same SQL.
 */
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract class AbstractEPGURegisterDAO<T> : AbstractRegisterDAO<T> where T : DomainObject
    {
        protected AbstractEPGURegisterDAO(UnitOfWorkBase context)
            : base(context)
        { }

        protected string GetBaseRegisterServiceTypeQuery(bool notConsidered, bool isConsidered, bool isRejection, bool isProvidedService,
            bool isOverdueUnclosed, bool isOverdueClosed, bool isNotReadMessage,
            DateTime? startDate, DateTime? endDate, int leftImplementationPeriod, Inspectorate inspectorate)
        {
            // Load is called explicitly, so the mapping list is read again each time the query is
            // built instead of relying on the lazy load in DbSetView.
            var dao = new EPGUInspectorateMappingDAO(this._unitOfWork);
            dao.Load();

            var epguInspList = dao.GetAll().Where(x => x.Inspectorate_Id == inspectorate.Id);

            string mappingOR = string.Empty;
            foreach (var eP in epguInspList)
            {
                // Example: mapping codes 101 and 102 produce "101 OR Inspectorate=102 ". The query
                // later prefixes "Inspectorate =", giving Inspectorate =101 OR Inspectorate=102;
                // the space added below keeps each code apart from the next OR.
                if (mappingOR.Length != 0)
                {
                    mappingOR = mappingOR + "OR Inspectorate=";
                }

                mappingOR = mappingOR + eP.InspectorateCode + " ";
            }

            if (mappingOR.Length == 0)
            {
                mappingOR = inspectorate.Code.ToString();
            }

            // The unread join keeps rows that have an incoming message with IsRead null or 0, and
            // DISTINCT stops several such messages from repeating a row. An inspectorate code of 0
            // drops the inspectorate condition and leaves only the region filter. Otherwise,
            // portal rows match the mapped codes, and rows with NotFromPortal = 1 match the
            // inspectorate's own code as current or creating inspectorate.
            string query = "SELECT * FROM " + viewName + (isNotReadMessage ? " v inner join (select DISTINCT PguId as tPguId from EPGUTextMessageSet e where e.IsOutMessage = 0 AND (e.IsRead is null OR e.IsRead = 0)) t on t.tPguId = v.PguId" : string.Empty) +
                " WHERE ServiceTypeRegionCode =" + inspectorate.RegionCode + (inspectorate.Code == 0 ?
                string.Empty : " AND ((NotFromPortal <> 1 AND (Inspectorate ="  + mappingOR + "))" +
                " OR (NotFromPortal = 1 AND (Inspectorate =" + inspectorate.Code +
                                                          " OR CreatedInspectorate =" + inspectorate.Code + ")))") +
            " AND StatusCode <> 10 " +
            (!startDate.HasValue ? string.Empty : " AND StatementDate > {0}") +
            (!endDate.HasValue ? string.Empty : " AND StatementDate < {1}") +
            (leftImplementationPeriod == 0 ? string.Empty : " AND (LeftImplementationPeriod IS NULL OR LeftImplementationPeriod <= {2})");

            // The {0}, {1} and {2} placeholders left above line up with startDate, endDate and
            // leftImplementationPeriod in this call; the later status clauses are already
            // formatted.
            query = _unitOfWork.BuildQueryString(query, startDate, endDate, leftImplementationPeriod);

            // Each group flag that is false adds a clause removing that group's codes. Here, with
            // isConsidered false, codes 24, 41 and 42 survive only if both rejections and provided
            // services are on. Example: notConsidered, isRejection and isProvidedService true with
            // isConsidered false yields the twelve-code IN list AND IN (4, 441, 3, 31, 552, 24,
            // 41, 42), leaving those eight.
            if (inspectorate.RegionCode == 50)
            {
                query +=
                (notConsidered ? string.Empty : string.Format(" AND StatusCode NOT IN ({0}, {1}, {2}, {3})", 1, 0, 17, 6)) +
                (isConsidered ? string.Empty : string.Format(" AND StatusCode IN ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11})", 3, 31, 552, 4, 441, 1, 0, 17, 6, 24, 41, 42)) +
                (isRejection ? string.Empty : string.Format(" AND StatusCode NOT IN ({0}, {1})", 4, 441)) +
                (isProvidedService ? string.Empty : string.Format(" AND StatusCode NOT IN ({0}, {1}, {2})", 3, 31, 552)) +
                 ((isRejection && isProvidedService && !isConsidered) ? string.Format(" AND StatusCode IN ({0}, {1}, {2},{3}, {4}, {5}, {6}, {7})", 4, 441, 3, 31, 552, 24, 41, 42) :

                ((!isRejection || !isProvidedService) && !isConsidered ? string.Format(" AND StatusCode NOT IN ({0}, {1}, {2})", 24, 41, 42) : string.Empty)) +
                 (isOverdueUnclosed && isOverdueClosed ? " AND (MissedConsideration = 1 OR MissedImplementation = 1 OR MissedImplementationEnd = 1)" :
                    isOverdueUnclosed ? " AND (MissedConsideration = 1 OR MissedImplementation = 1)" :
                    isOverdueClosed ? " AND MissedImplementationEnd = 1" :
                    string.Empty);
            }
            else
            {
                // Same scheme with this region's codes, but without the separate handling of 24,
                // 41 and 42.
                query +=
                (notConsidered ? string.Empty : string.Format(" AND StatusCode NOT IN ({0}, {1})", 1, 0)) +
                    (isConsidered ? string.Empty : string.Format(" AND StatusCode IN ({0}, {1}, {2}, {3}, {4}, {5}, {6})", 3, 33, 77, 4, 44, 1, 0)) +
                    (isRejection ? string.Empty : string.Format(" AND StatusCode NOT IN ({0}, {1})", 4, 44)) +
                    (isProvidedService ? string.Empty : string.Format(" AND StatusCode NOT IN ({0}, {1}, {2})", 3, 33, 77)) +
                     (isOverdueUnclosed && isOverdueClosed ? " AND (MissedConsideration = 1 OR MissedImplementation = 1 OR MissedImplementationEnd = 1)" :
                    isOverdueUnclosed ? " AND (MissedConsideration = 1 OR MissedImplementation = 1)" :
                    isOverdueClosed ? " AND MissedImplementationEnd = 1" :
                    string.Empty);
            }

            return query;
        }

        /// <summary>
        /// search is appended as raw SQL after the last condition, so it must continue the WHERE
        /// clause or be empty. Since count uses the same text, it is the total before paging.
        /// </summary>
        public virtual List<T> GetRegisterServiceTypeIndexWithPaging(int start, int limit, string sort, string search, bool notConsidered, bool isConsidered, bool isRejection, bool isProvidedService,
            bool isOverdueUnclosed, bool isOverdueClosed, bool isNotReadMessage, DateTime? startDate, DateTime? endDate, int leftImplementationPeriod, Inspectorate inspectorate, out int count)
        {
            var query = GetBaseRegisterServiceTypeQuery(notConsidered, isConsidered, isRejection, isProvidedService, isOverdueUnclosed, isOverdueClosed, isNotReadMessage, startDate, endDate, leftImplementationPeriod, inspectorate);
            query += search;
            count = _unitOfWork.ExecuteQueryWithoutBuildQuery<int>(string.Format("SELECT COUNT(*) FROM ({0}) t",query)).First();
            return _unitOfWork.ExecuteQueryWithoutBuildQuery<T>(this.GetPagingWithIndex(query, start, limit, sort)).ToList();
        }
    }
}
