/*
 * Lists rows of the vwUSMTCarRestrictionAboutRegistration view, either all of them ordered by
 * CreateDate or those within a date range and inspectorate. The overridden orderBy, registerName
 * and viewName supply names to AbstractRegisterDAO, and orderBy and viewName also build the
 * queries here. GetByDate builds its SQL with GetQueryByDate and executes the result.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTCarRestrictionAboutRegistrationViewDAO : AbstractRegisterDAO<USMTCarRestrictionAboutRegistrationView>
    {
        public USMTCarRestrictionAboutRegistrationViewDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        protected override string orderBy
        {
            get { return "CreateDate"; }
        }

        protected override string registerName
        {
            get { return LogReportConsts.RegisterUSMTCarRestrictionAboutRegistration; }
        }

        protected override string viewName
        {
            get { return "vwUSMTCarRestrictionAboutRegistration"; }
        }

        public override List<USMTCarRestrictionAboutRegistrationView> GetAll()
        {
            return _unitOfWork.ExecuteQuery<USMTCarRestrictionAboutRegistrationView>("select * from " + this.viewName + " order by " + this.orderBy).ToList();
        }

        public List<USMTCarRestrictionAboutRegistrationView> GetByDate(long? inspectorate_id, DateTime? startDate, DateTime? endDate)
        {
            string query = GetQueryByDate(inspectorate_id, startDate, endDate);
            return _unitOfWork.ExecuteQuery<USMTCarRestrictionAboutRegistrationView>(query).ToList();
        }

        /// <summary>
        /// The range is widened to whole days. {2} appears twice, so a null inspectorate_id makes
        /// the IS NULL test true and keeps every inspectorate. BuildQueryString returns the
        /// finished SQL, and GetByDate passes no further parameters.
        /// </summary>
        public string GetQueryByDate(long? inspectorate_id, DateTime? startDate, DateTime? endDate)
        {
            DateTime? start = DateHelper.StartOfDay(startDate);
            DateTime? end = DateHelper.EndOfDay(endDate);
            String query = "select * from " + this.viewName + " WHERE " +
                          " (CreateDate between {0} and {1}) AND ({2} IS NULL OR Inspectorate_Id = {2}) ";
            return _unitOfWork.BuildQueryString(query, start, end, inspectorate_id);
        }
    }
}
