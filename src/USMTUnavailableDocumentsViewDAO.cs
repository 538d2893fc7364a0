/*
 * Reads the unavailable-documents register from the view vwUSMTUnavailableDocuments, supplying the
 * view name, sort column and register name the AbstractRegisterDAO base asks for. GetQueryByDate
 * builds the date and inspectorate query as text; GetByDate runs it.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTUnavailableDocumentsViewDAO : AbstractRegisterDAO<USMTUnavailableDocumentsView>
    {
        public USMTUnavailableDocumentsViewDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        protected override string orderBy
        {
            get { return "CreateDate"; }
        }

        protected override string registerName
        {
            get { return LogReportConsts.RegisterUSMTUnavailableDocuments; }
        }

        protected override string viewName
        {
            get { return "vwUSMTUnavailableDocuments"; }
        }

        public override List<USMTUnavailableDocumentsView> GetAll()
        {
            // Lists the whole view sorted by CreateDate, with no filter.
            return _unitOfWork.ExecuteQuery<USMTUnavailableDocumentsView>("select * from " + viewName + " order by " + orderBy).ToList();
        }

        public List<USMTUnavailableDocumentsView> GetByDate(long? inspectorate_id, DateTime? startDate, DateTime? endDate)
        {
            // The SQL is built first and then executed, so the text GetQueryByDate returns is
            // exactly what runs here.
            string query = GetQueryByDate(inspectorate_id, startDate, endDate);
            return _unitOfWork.ExecuteQuery<USMTUnavailableDocumentsView>(query).ToList();
        }

        public string GetQueryByDate(long? inspectorate_id, DateTime? startDate, DateTime? endDate)
        {
            var start = DateHelper.StartOfDay(startDate);
            var end = DateHelper.EndOfDay(endDate);
            // A null inspectorate_id makes {2} IS NULL true, so every inspectorate is returned;
            // otherwise only matching rows. Both date bounds apply with no ISNULL fallback.
            return _unitOfWork.BuildQueryString(
                "select * from " + viewName + " WHERE  (CreateDate between {0} and {1}) " +
                "AND ({2} IS NULL OR Inspectorate_Id = {2}) "
                , start, end, inspectorate_id);
        }
    }
}
