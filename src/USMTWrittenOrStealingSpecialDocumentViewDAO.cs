/*
 * Reads the WrittenOrStealingSpecialDocument register from the view
 * vwUSMTWrittenOrStealingSpecialDocument, supplying the view name, CreateDate sort column and
 * register name the AbstractRegisterDAO base asks for. GetQueryByDate builds the date and
 * inspectorate query as SQL text and GetByDate executes it.
 */
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTWrittenOrStealingSpecialDocumentViewDAO : AbstractRegisterDAO<USMTWrittenOrStealingSpecialDocumentView>
    {
        public USMTWrittenOrStealingSpecialDocumentViewDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }
        protected override string orderBy
        {
            get { return "CreateDate"; }
        }

        protected override string registerName
        {
            get { return LogReportConsts.RegisterUSMTWrittenOrStealingSpecialDocument; }
        }

        protected override string viewName
        {
            get { return "vwUSMTWrittenOrStealingSpecialDocument"; }
        }

        public override List<USMTWrittenOrStealingSpecialDocumentView> GetAll()
        {
            // Returns the whole view ordered by CreateDate, unfiltered.
            return _unitOfWork.ExecuteQuery<USMTWrittenOrStealingSpecialDocumentView>("select * from " + viewName + " order by " + orderBy).ToList();
        }

        public List<USMTWrittenOrStealingSpecialDocumentView> GetByDate(long? inspectorate_id, DateTime? startDate, DateTime? endDate)
        {
            // Builds the SQL through GetQueryByDate, then runs it, so both always use the same
            // filter.
            string query = GetQueryByDate(inspectorate_id, startDate, endDate);
            return _unitOfWork.ExecuteQuery<USMTWrittenOrStealingSpecialDocumentView>(query).ToList();
        }

        public string GetQueryByDate(long? inspectorate_id, DateTime? startDate, DateTime? endDate)
        {
            var start = DateHelper.StartOfDay(startDate);
            var end = DateHelper.EndOfDay(endDate);
            // Passing null for inspectorate_id makes {2} IS NULL true and returns all
            // inspectorates; the CreateDate range has no ISNULL fallback, unlike the export-date
            // filters of the USMT report DAOs.
            return _unitOfWork.BuildQueryString(
                "select * from " + viewName + " WHERE  (CreateDate between {0} and {1}) " +
                "AND ({2} IS NULL OR Inspectorate_Id = {2}) "
                , start, end, inspectorate_id);
        }
    }
}
